/*
 * Keeps static lists of registered tips and currently shown tips. It shows the first registered
 * tip with a given id unless that tip is already done, and hides tips by id or all at once.
 */
using System.Collections.Generic;

public class TipSystemManager : Manager<TipSystemManager> {

	/// <summary>
	/// Static, so all manager instances share the lists.
	/// </summary>
	private static List<Tip> _listeners = new List<Tip>();
	private static List<Tip> _active = new List<Tip>();

	public void RegisterListener(Tip listener) {
		_listeners.Add(listener);
	}

	public void UnRegisterListener(Tip listener) {
		if (_active.Contains(listener)) {
			_active.Remove(listener);
		}
		_listeners.Remove(listener);
	}

	public void ShowTip(string nameId, float time = 0) {
		foreach (var tip in _listeners) {
			if (tip.NameId == nameId) {
				if (tip.IsTipDone()) {
					return;
				}

				_active.Add(tip);

				// A time near zero shows the tip until it is hidden; any longer time makes it
				// complete itself after that delay.
				if (time > 0.001f) {
					tip.ShowTip(time);
				} else {
					tip.ShowTip();
				}

				return;
			}
		}
	}

	public void Hide(string nameId) {
		foreach (var tip in _active) {
			if (tip.NameId == nameId) {
				// Returning right after the removal keeps the enumerator from advancing over the
				// changed list.
				_active.Remove(tip);
				tip.HideTip();
				return;
			}
		}
	}

	public void HideAll() {
		// Iterates a copy, because removing from the list being enumerated would throw.
		foreach (var tip in _active.ToArray()) {
			_active.Remove(tip);
			tip.HideTip();
		}
	}
}

using System.Collections.Generic;

public class TipSystemManager : Manager<TipSystemManager> {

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
		foreach (var l in _listeners) {
			if (l.NameId == nameId) {
				if (l.IsTipDone()) {
					return;
				}

				_active.Add(l);

				if (time > 0.001f) {
					l.ShowTip(time);
				} else {
					l.ShowTip();
				}

				return;
			}
		}
	}

	public void Hide(string nameId) {
		foreach (var l in _active) {
			if (l.NameId == nameId) {
				_active.Remove(l);
				l.HideTip();
				return;
			}
		}
	}

	public void HideAll() {
		foreach (var l in _active.ToArray()) {
			_active.Remove(l);
			l.HideTip();
		}
	}
}

/*
 * Base for tips keyed by NameId that register with TipSystemManager while alive and store
 * completion in PlayerPrefs under that key. ShowTip(time) shows the tip and schedules TipDone,
 * which marks it done and hides it.
 */
using UnityEngine;

public abstract class Tip : MonoBehaviour {
	[SerializeField]
	private string _nameId;
	public string NameId {
		get {
			return _nameId;
		}
	}

	public abstract void ShowTip();

	public abstract void HideTip();

	public void Awake() {
		if (TipSystemManager.Instance != null) {
			TipSystemManager.Instance.RegisterListener(this);
		}
	}

	public void OnDestroy() {
		if (TipSystemManager.Instance != null) {
			TipSystemManager.Instance.UnRegisterListener(this);
		}
	}

	public void TipDone() {
		PlayerPrefs.SetInt(NameId, 1);
		HideTip();
	}

	public bool IsTipDone() {
		// A key that was never set reads 0, so the tip counts as not done.
		return PlayerPrefs.GetInt(NameId, 0) == 1;
	}

	public void ShowTip(float time) {
		ShowTip();
		Invoke("TipDone", time);
	}
}

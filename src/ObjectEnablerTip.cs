/*
 * Tip that shows and hides itself by activating or deactivating one object.
 */
using UnityEngine;

public class ObjectEnablerTip : Tip {
	[SerializeField]
	private GameObject _tipObject;

	public override void ShowTip() {
		_tipObject.SetActive(true);
	}

	public override void HideTip() {
		_tipObject.SetActive(false);
	}
}

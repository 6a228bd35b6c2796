/*
 * Shows a store item's preview model and localized title, both chosen for the current player
 * profile, and replaces any model shown before.
 */
using UnityEngine;

public class StoreItemPreviewUIController : MonoBehaviour
{
	[SerializeField] private UILabel _titleLabel;
	[SerializeField] private Transform _itemPreviewAnchor;

	private GameObject _itemInstance;

	public void Show(StoreItemData item)
	{
		Destroy(_itemInstance);

		GameObject preview = item.GetPreviewModel(Singleton<RunnerApp>.Instance.PlayerProfile);

		_itemInstance = Instantiate(preview) as GameObject;
		_itemInstance.transform.parent = _itemPreviewAnchor;
		_itemInstance.transform.localPosition = Vector3.zero;
		// Setting the parent keeps the world scale, so the local scale is reset to the prefab's to
		// size the model relative to the anchor.
		_itemInstance.transform.localScale = preview.transform.localScale;

		_titleLabel.text = Localization.Localize(item.GetTitle(Singleton<RunnerApp>.Instance.PlayerProfile));

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void Close()
	{
		Hide();
	}
}

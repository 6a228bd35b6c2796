/*
 * Drives one row of a store list. Setup fills the title, description and an icon or 3D preview,
 * then picks the visible buttons in two passes: first by how the item is paid for, then by its
 * concrete item type, which can override the first pass. The item, preview flag and preview-only
 * flag are kept so Refresh can replay the same setup. The inventory label is localized through a
 * callback that reads _itemCount, so the count must be stored before Relocalize is called. The
 * public events hand the stored item and this row to whoever listens.
 */
using UnityEngine;
using System;

public class StoreListItem : MonoBehaviour
{
	#region Inspector Variables
	[SerializeField] Transform 			_iconAnchor;
	[SerializeField] Transform 			_previewAnchor;
	
	[SerializeField] UILabel 			_itemTitle;
	[SerializeField] UILabel 			_itemDescription;
	[SerializeField] UILabelLocalize 	_itemInventoryCount;
	[SerializeField] UILabel 			_price;
	[SerializeField] UILabel 			_friends;
	
	[SerializeField] UIImageButton		_softCurrencyBuyButton;
	[SerializeField] UIImageButton		_iapBuyButton;
	[SerializeField] UIImageButton		_equipButton;
	[SerializeField] UIImageButton		_freeButton;

	[SerializeField] ObjectProgressBar 	_upgradeBar;
	[SerializeField] UISprite 			_upgradeComplete;
	
	[SerializeField] GameObject			_saleIcon;
	
	[SerializeField] UILabel 			_saleLabel;
	
	[SerializeField] GameObject 	_scoreIncreaseIcon;

	/// <summary>
	/// Optional; when set, ShowBuyFeedback replays it and Awake wires its finish callback.
	/// </summary>
	[SerializeField] UITweener	_tweenAnimation;
	
	[SerializeField] GameObject _infoButton;

	/// <summary>
	/// Localization id for a format string whose {0} receives the number of friends still missing.
	/// </summary>
	[SerializeField] string _friendsNeededTextId;
	#endregion
	/// <summary>
	/// Called when the user attempts to scroll this item.
	/// </summary>
	public Action ScrollStartedEvent;
	
	/// <summary>
	/// Called when the user wants to buy this item
	/// </summary>
	public Action<StoreItemData, StoreListItem> BuyItemEvent;
	
	/// <summary>
	/// Called when the user wants to equip this item.
	/// </summary>
	public Action<StoreItemData, StoreListItem> EquipItemEvent;

	/// <summary>
	/// Called when the user wants to see this item's description.
	/// </summary>
	public Action<StoreItemData, StoreListItem> ShowItemDescriptionEvent;

	/// <summary>
	/// Last item passed to Setup or SetupPreviewOnly; Refresh and every event reuse it.
	/// </summary>
	StoreItemData	_itemData;
	GameObject		_icon;
	/// <summary>
	/// Read by OnLocalizeInventoryCount, so Setup writes it before asking the label to relocalize.
	/// </summary>
	int				_itemCount;
	GameObject _model;
	/// <summary>
	/// Remembered so Refresh repeats the same preview-or-icon choice.
	/// </summary>
	bool _previewList;
	
	bool _previewOnly;
	
	void Awake()
	{
		_itemInventoryCount.LocalizeEvent = OnLocalizeInventoryCount;
		
		if (_tweenAnimation)
		{
			// The tweener will call a method named TweenFinished on this object when it ends.
			_tweenAnimation.callWhenFinished = "TweenFinished";
			_tweenAnimation.eventReceiver = gameObject;
			// Reset puts the tween back at its start so the row does not show in a half-animated
			// state.
			_tweenAnimation.Reset();
		}
	}
	
	string OnLocalizeInventoryCount(string stringId, Localization loc) {
		// The localized text is a format string; for a count of 3 its {0} becomes "3".
		return string.Format(loc.Get(stringId), _itemCount);
	}
	
	/// <summary>
	/// Needs an earlier Setup or SetupPreviewOnly call, because it replays whichever ran last with
	/// the stored item.
	/// </summary>
	public void Refresh()
	{
		if (_previewOnly)
		{
			SetupPreviewOnly(_itemData);
		}
		else
		{
			Setup(_itemData, _previewList);
		}
	}
	
	public void ShowBuyFeedback()
	{
		if (_tweenAnimation)
		{
			// Reset before Play restarts the feedback from the beginning even if a previous play
			// is still running.
			_tweenAnimation.Reset();
			_tweenAnimation.Play(true);
		}
	}
	
	/// <summary>
	/// Updates only the preview model and score icon; labels and buttons keep whatever an earlier
	/// Setup left.
	/// </summary>
	public void SetupPreviewOnly(StoreItemData itemData)
	{
		// Returns with all previous state untouched while the app singleton is gone.
		if (Singleton<RunnerApp>.Instance == null)
		{
			// Still shutting down...
			return;
		}

		_previewList = true;
		_previewOnly = true;
		
		PlayerProfile profile = Singleton<RunnerApp>.Instance.PlayerProfile;
		_itemData = itemData;
		if (itemData.Preview) {
			SetPreviewModel(itemData.GetPreviewModel(profile));
		}
		
		if (_scoreIncreaseIcon != null)
		{
			_scoreIncreaseIcon.SetActive(_itemData is StoreItemCharacter && Singleton<DailyEventsManager>.Instance.SpecialCharacterEnabled && (_itemData as StoreItemCharacter).Character == Singleton<DailyEventsManager>.Instance.GetSelectedSpecialCharacter());
		}
	}
	
	public void Setup(StoreItemData itemData, bool previewList = false)
	{
		if (Singleton<RunnerApp>.Instance == null)
		{
			// Still shutting down...
			return;
		}

		_previewList = previewList;
		_previewOnly = false;
		
		PlayerProfile profile = Singleton<RunnerApp>.Instance.PlayerProfile;
		_itemData = itemData;
		_itemTitle.text = Localization.Localize(itemData.GetTitle(profile));
		_itemDescription.text = Localization.Localize(itemData.GetDescription(profile));
		
		// Falls back to the flat icon when not in a preview list or the item has no preview.
		if (previewList && itemData.Preview) {
			SetPreviewModel(itemData.GetPreviewModel(profile));
		} else {
			SetIcon(itemData.Icon);
		}
			
		// Hidden by default; only the equipable branch below can show it again.
		_equipButton.gameObject.SetActive(false);
		
		if (itemData.IsIap) {
			_price.gameObject.SetActive(false);
			_softCurrencyBuyButton.gameObject.SetActive(false);
			_iapBuyButton.gameObject.SetActive(true);
			SetInfoActive(false);
			_freeButton.gameObject.SetActive(false);
		} else if (itemData.NeedFriends) {
			int curFriends = 0;
			// With no authenticated social profile or friend list, the count stays 0, so the full
			// requirement is shown.
			if (RunnerSocialManager.Instance != null && RunnerSocialManager.Instance.IsAuthenticated()
				&& RunnerSocialManager.Instance.PlayerProfile != null && RunnerSocialManager.Instance.PlayerProfile.Friends != null)
			{
				curFriends = RunnerSocialManager.Instance.PlayerProfile.Friends.Count;
			}
			// Friends still missing, clamped to zero and the requirement; e.g. needing 5 with 2
			// friends gives 3, with 7 friends gives 0 and hides the label.
			int needFriends = Mathf.Clamp(itemData.GetFriendsNeeded(profile) - curFriends, 0, itemData.GetFriendsNeeded(profile));
			_price.gameObject.SetActive(false);
			_friends.text = string.Format(Localization.Localize(_friendsNeededTextId), needFriends);
			_friends.gameObject.SetActive(needFriends > 0);
			_softCurrencyBuyButton.gameObject.SetActive(false);
			_iapBuyButton.gameObject.SetActive(false);
			_freeButton.gameObject.SetActive(true);
		} else if (itemData.GetSoftCurrencyCost(profile) > 0) {
			_price.text = itemData.GetSoftCurrencyCost(profile).ToString();
			_price.gameObject.SetActive(true);
			_softCurrencyBuyButton.gameObject.SetActive(true);
			_iapBuyButton.gameObject.SetActive(false);
			_freeButton.gameObject.SetActive(false);
		} else {
			_price.gameObject.SetActive(false);
			_friends.gameObject.SetActive(false);
			_softCurrencyBuyButton.gameObject.SetActive(false);
			_iapBuyButton.gameObject.SetActive(false);
			_freeButton.gameObject.SetActive(true);
		}
		
		// Only the first matching type runs, so the order of these checks decides which branch
		// applies to an item that matches several.
		if (_itemData is StoreItemSoftCurrency)
		{
			_upgradeComplete.gameObject.SetActive(false);
			_itemInventoryCount.gameObject.SetActive(false);
			_upgradeBar.gameObject.SetActive(false);
		}
		else if (_itemData is IQuantityStoreItem)
		{
			_upgradeComplete.gameObject.SetActive(false);
			_itemInventoryCount.gameObject.SetActive(true);
			SetInfoActive(true);
			_itemDescription.gameObject.SetActive(false);
			_upgradeBar.gameObject.SetActive(false);
			// The count is stored before Relocalize so the label formats the new quantity.
			_itemCount = (_itemData as IQuantityStoreItem).GetQuantity(profile);
			_itemInventoryCount.Relocalize();
		}
		else if (_itemData is IUpgradableStoreItem)
		{
			IUpgradableStoreItem upgradableItem = itemData as IUpgradableStoreItem;
			// At the maximum level every purchase button is hidden even if the payment pass above
			// showed one.
			if (upgradableItem.GetUpgradeLevel(profile) == PlayerProfile.MaxPowerUpUpgradeLevel) {
				_upgradeComplete.gameObject.SetActive(true);
				_price.gameObject.SetActive(false);
				_softCurrencyBuyButton.gameObject.SetActive(false);
				_iapBuyButton.gameObject.SetActive(false);
				_freeButton.gameObject.SetActive(false);
			} else {
				_upgradeComplete.gameObject.SetActive(false);
			}
			// The price text is refreshed even at the maximum level, where the price label has
			// just been hidden.
			_price.text = itemData.GetSoftCurrencyCost(profile).ToString();
			_itemInventoryCount.gameObject.SetActive(false);
			_upgradeBar.gameObject.SetActive(true);
			SetInfoActive(true);
			_itemDescription.gameObject.SetActive(false);
			// The bar is filled to the current upgrade level.
			_upgradeBar.SetProgress(upgradableItem.GetUpgradeLevel(profile));
		}
		else if (_itemData is INonConsumableStoreItem) {
			if ((_itemData as INonConsumableStoreItem).Owned(profile)) {
				_upgradeComplete.gameObject.SetActive(true	);
				_iapBuyButton.gameObject.SetActive(false);
				_freeButton.gameObject.SetActive(false);
			} else {
				_upgradeComplete.gameObject.SetActive(false);
			}
			_itemInventoryCount.gameObject.SetActive(false);
			_upgradeBar.gameObject.SetActive(false);
			_itemDescription.gameObject.SetActive(true);
			SetInfoActive(false);
		}
		else if ( _itemData is IEquipableStoreItem ) {
			IEquipableStoreItem equipableItem = _itemData as IEquipableStoreItem;
			// An owned, equipped item shows the completed mark; an owned, unequipped one shows
			// only the equip button; an unowned one keeps the buttons from the payment pass.
			if (equipableItem.Owned(profile)) {
				if (equipableItem.Equipped(profile)) {
					_upgradeComplete.gameObject.SetActive(true);
					_equipButton.gameObject.SetActive(false);
					_iapBuyButton.gameObject.SetActive(false);
					_softCurrencyBuyButton.gameObject.SetActive(false);
					_freeButton.gameObject.SetActive(false);
				} else {
					_upgradeComplete.gameObject.SetActive(false);
					_equipButton.gameObject.SetActive(true);
					_iapBuyButton.gameObject.SetActive(false);
					_softCurrencyBuyButton.gameObject.SetActive(false);
					_freeButton.gameObject.SetActive(false);
				}
			} else {
				_upgradeComplete.gameObject.SetActive(false);
			}
			_itemInventoryCount.gameObject.SetActive(false);
			_upgradeBar.gameObject.SetActive(false);
			_itemDescription.gameObject.SetActive(true);
			// The info button is hidden for equipables shown in a preview list.
			SetInfoActive(!previewList);
		}
		else
		{
			_upgradeComplete.gameObject.SetActive(false);
			_itemInventoryCount.gameObject.SetActive(false);
			_upgradeBar.gameObject.SetActive(false);
			_itemDescription.gameObject.SetActive(true);
			SetInfoActive(false);
		}
		
		if (_saleIcon != null)
		{
			// Shown only while the matching pack multiplier event is on; the label is set to
			// "+40%" even when the icon is hidden.
			_saleIcon.SetActive((_itemData is StoreItemSoftCurrency && Singleton<DailyEventsManager>.Instance.SoftCurrentyPackMultiplierEnabled) || (_itemData is StoreItemRevive && Singleton<DailyEventsManager>.Instance.RevivePackMultiplierEnabled));
			_saleLabel.text = "+40%";
		}
		if (_scoreIncreaseIcon != null)
		{
			_scoreIncreaseIcon.SetActive(_itemData is StoreItemCharacter && Singleton<DailyEventsManager>.Instance.SpecialCharacterEnabled && (_itemData as StoreItemCharacter).Character == Singleton<DailyEventsManager>.Instance.GetSelectedSpecialCharacter());
		}
		
	}
	
	/// <summary>
	/// Setup recomputes the sale icon, so call this after Setup or the discount display is
	/// overwritten.
	/// </summary>
	public void SetSaleDiscount(int discount)
	{
		if (_saleIcon != null)
		{
			_saleIcon.SetActive(true);
			_saleLabel.text = discount + "%";
		}
	}
	
	void SetInfoActive(bool active)
	{
		if (_infoButton != null) {
			_infoButton.SetActive(active);
		}
	}

	void ItemPressed()
	{
		if (ScrollStartedEvent != null)
		{
			ScrollStartedEvent();
		}
	}

	void ItemClick() {
		if (BuyItemEvent != null) {
			BuyItemEvent(_itemData, this);
		}
	}
	
	void ItemEquipClick() {
		if (EquipItemEvent != null) {
			EquipItemEvent(_itemData, this);
		}
	}

	/// <summary>
	/// Reuses the current instance when it came from the same prefab; Unity adds "(Clone)" to
	/// instantiated names, so it is removed before comparing. A null model leaves the current one
	/// in place.
	/// </summary>
	void SetPreviewModel(GameObject model)
	{
		if (model != null)
		{
			if (_model == null)
			{
				_model = Instantiate(model) as GameObject;
				_model.transform.parent = _previewAnchor;
				_model.transform.localPosition = Vector3.zero;
			}
			else if (model.name != _model.name.Replace("(Clone)", string.Empty))
			{
				Destroy(_model);
				_model = Instantiate(model) as GameObject;
				_model.transform.parent = _previewAnchor;
				_model.transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// The instance is a copy of the given sprite's object, so it carries a UISprite whose sprite
	/// name decides whether to replace it.
	/// </summary>
	void SetIcon(UISprite icon) {
		if (icon != null && _iconAnchor != null) {
			if (_icon == null) {
				_icon = Instantiate(icon.gameObject) as GameObject;
				_icon.transform.parent = _iconAnchor;
				_icon.transform.localPosition = Vector3.zero;
			} else if (icon.spriteName != _icon.GetComponent<UISprite>().spriteName) {
				Destroy(_icon);
				_icon = Instantiate(icon.gameObject) as GameObject;
				_icon.transform.parent = _iconAnchor;
				_icon.transform.localPosition = Vector3.zero;
			}
		}
	}

	void ShowDescription() {
		if (ShowItemDescriptionEvent != null) {
			ShowItemDescriptionEvent(_itemData, this);
		}
	}
}

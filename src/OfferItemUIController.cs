/*
 * Drives an offer popup: Show fills it from an OfferItemData and picks which price and button
 * widgets appear, ItemClick sends the stored store item to StoreManager.Buy, and the Buy callback
 * branches on the BuyResult into success, a failure popup, a cancel, or a friend-invite flow. The
 * invite flow runs across several callbacks that share _invitePending and the popup controller's
 * button events. FacebookInvite either opens the invite dialog or starts authentication,
 * OnAuthenticated finishes a pending invite, and InvitedFriends opens a follow-up popup whose
 * buttons either stop or repeat the invite. Analytics calls mark each step, tagged as special pack
 * or plain offer.
 */
using System;
using UnityEngine;

public class OfferItemUIController : MonoBehaviour
{
    [SerializeField] private string _storePurchaseFailTitleTextId;
	[SerializeField] private string _storePurchaseFailMessageTextId;

	/// <summary>
	/// Played only when a purchase succeeds, and only if a SoundManager exists.
	/// </summary>
	[SerializeField] private SFXData _purchaseSucess = null;
   
    [SerializeField] private PopupController _popupController;
	[SerializeField] private WaitMessagePopupController _waiMessageController;
	[SerializeField] private EggUIController _eggUIController;

    /// <summary>
    /// Set by Show and read later by ItemClick and Close, so Show must run before either of them.
    /// </summary>
    private StoreItemData _storeItem = null;

    [SerializeField] private UITexture _itemTexture;
    [SerializeField] private UILabel _description;
    [SerializeField] private UILabel _priceLabel;
    [SerializeField] private UISprite _coinSprite;
    [SerializeField] private UILabel _timeLabel;
    [SerializeField] private UIImageButton _buyButton;
    [SerializeField] private UIImageButton _freeButton;

    /// <summary>
    /// Raised only on a successful buy, with the item data StoreManager reports, just before the
    /// popup hides.
    /// </summary>
    public Action<StoreItemData> EventOfferItemBought;
    /// <summary>
    /// Set only when FacebookInvite has to authenticate first. OnAuthenticated opens the invite
    /// only while this is true, and both OnAuthenticated and OnDisable clear it, so one login
    /// yields at most one invite.
    /// </summary>
    private bool _invitePending;

    #region Social Invite after fail to buy offer item

    [SerializeField] private string _socialAfterInviteFriendsTitleTextId = "socialAfterInviteFriendsTitle";
    [SerializeField] private string _socialAfterInviteFriendsDescTextId = "socialAfterInviteFriendsDesc";
    [SerializeField] private string _socialAfterInviteFriendsButtonWaitTextId = "socialAfterInviteFriendsButtonWait";
    [SerializeField] private string _socialAfterInviteFriendsButtonInviteMoreTextId = "socialAfterInviteFriendsButtonInviteMore";

    #endregion

    /// <summary>
    /// A time label in the prefab marks a time-limited special pack; only this decides which
    /// analytics calls Show and Close make.
    /// </summary>
    private bool IsSpecialPackOffer()
    {
        return _timeLabel != null;
    }

    public void Show(OfferItemData offerItem)
    {
        if (RunnerApp.Instance == null) 
            return;
        
        _storeItem = offerItem.StoreItem;
        // An equipable item the player already owns returns here, before
        // gameObject.SetActive(true) and before analytics, so no popup is shown for it.
        if (_storeItem is IEquipableStoreItem)
        {
            var equipable = (_storeItem as IEquipableStoreItem);
            if (equipable.Owned(RunnerApp.Instance.PlayerProfile))
                return;
        }

        _itemTexture.mainTexture = offerItem.Image;
        if (_description != null)
            _description.text = Localization.Localize(offerItem.Description);

        // Three layouts: IAP items hide the coin price and use the buy button, friend-gated items
        // show only the free button, and soft-currency items show the buy button with a price
        // computed from the current profile.
        if (_storeItem.IsIap)
        {
            if (_priceLabel != null) _priceLabel.gameObject.SetActive(false);
            if (_coinSprite != null) _coinSprite.gameObject.SetActive(false);
            _buyButton.gameObject.SetActive(true);
            _freeButton.gameObject.SetActive(false);
        }
        else if (_storeItem.NeedFriends)
        {
            if (_priceLabel != null) _priceLabel.gameObject.SetActive(false);
            if (_coinSprite != null) _coinSprite.gameObject.SetActive(false);
            _buyButton.gameObject.SetActive(false);
            _freeButton.gameObject.SetActive(true);
        }
        else
        {
            if (_priceLabel != null) _priceLabel.gameObject.SetActive(true);
            if (_coinSprite != null) _coinSprite.gameObject.SetActive(true);
            _buyButton.gameObject.SetActive(true);
            _freeButton.gameObject.SetActive(false);
            if (_priceLabel != null) _priceLabel.text = _storeItem.GetSoftCurrencyCost(RunnerApp.Instance.PlayerProfile).ToString();
        }

        gameObject.SetActive(true);

        // Analytics [START_POPUP_OFFERITEM]
        if (IsSpecialPackOffer())
			NinjaAnalyticsManager.Instance.ShowPopupSpecialPack(_storeItem);
        else
			NinjaAnalyticsManager.Instance.ShowPopupOffer(_storeItem);
        // [END_POPUP_OFFERITEM]
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Close()
    {
        Hide();
        // Analytics [CLOSE_POPUP_OFFERITEM]
		if (IsSpecialPackOffer())
			NinjaAnalyticsManager.Instance.DismissPopupSpecialPack(_storeItem);
        else
			NinjaAnalyticsManager.Instance.DismissPopupOffer(_storeItem);
    }

    #region MonoBehaviour

    void OnEnable()
    {
        // The subscription lives only while the popup is enabled, so a login that finishes after
        // it hides does not reach this instance.
        if (RunnerSocialManager.Instance != null)
            RunnerSocialManager.Instance.EventAuthenticated += OnAuthenticated;
    }

    void OnDisable()
    {
        if (RunnerSocialManager.Instance != null)
            RunnerSocialManager.Instance.EventAuthenticated -= OnAuthenticated;
        // A login still pending when the popup hides opens no invite later.
        _invitePending = false;
    }

    #endregion

    /// <summary>
    /// With more than one day the label reads, e.g., "3 days". With exactly one day it reads "1
    /// day" and drops the hours. Under a day it shows zero-padded hours, minutes and seconds, e.g.
    /// 2h 5m 9s gives "02:05:09". Without a time label nothing happens.
    /// </summary>
    public void UpdateTime(TimeSpan timeSpan)
    {
        if (_timeLabel != null)
        {
            if (timeSpan.Days > 1)
            {
                _timeLabel.text = String.Format("{0} days", timeSpan.Days);
            }
            else if (timeSpan.Days > 0)
            {
                _timeLabel.text = String.Format("{0} day", timeSpan.Days);
            }
            else
            {
                _timeLabel.text = String.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
        }
    }

    #region Util

    public void ItemClick()
    {
        BuyItem(_storeItem);
    }

    private void BuyItem(StoreItemData item)
    {
        if (StoreManager.Instance == null)
            return;

        // Analytics [GET_REQUEST_PURCHASE_ITEM]
        if (NinjaAnalyticsManager.Instance != null)
            NinjaAnalyticsManager.Instance.TryPurchaseItem("OfferItem", item);

        // For IAP items the wait-popup handler is attached before Buy. ShowIapProcessingPopup
        // detaches itself when processing reports false, so each IAP buy adds one subscription
        // that removes itself.
        if (item.IsIap)
            StoreManager.Instance.IapProcessing += ShowIapProcessingPopup;
        
        StoreManager.Instance.Buy(item, (result, itemData) => {
            switch (result)
            {
                case StoreManager.BuyResult.Succeeded:
                    if (SoundManager.Instance != null)
                        SoundManager.Instance.PlaySoundEffect(_purchaseSucess);

                    // Analytics [PURCHASE_SUCCESS]
                    if (NinjaAnalyticsManager.Instance != null)
                        NinjaAnalyticsManager.Instance.ItemPurchased("OfferItem", itemData);

                    if (EventOfferItemBought != null)
                        EventOfferItemBought(itemData);
                    Hide();
                    break;
                case StoreManager.BuyResult.FailedAlreadyOwned:
                case StoreManager.BuyResult.FailedIAPDisabled:
                case StoreManager.BuyResult.FailedIAPError:
                case StoreManager.BuyResult.FailedIAPErrorProductInfo:
                    // All four failure kinds share one generic failure popup; only analytics
                    // receives the specific result and StoreManager's last IAP error.
                    _popupController.ShowPopup(_storePurchaseFailTitleTextId, _storePurchaseFailMessageTextId, _popupController.PopupOkTextId);
                    
                    // Analytics [ON_PURCHASE_FAILED]
                    if (NinjaAnalyticsManager.Instance != null)
                        NinjaAnalyticsManager.Instance.PurchasedFail("OfferItem", itemData, result, StoreManager.Instance.LastIapError);
                    break;
                // A cancelled IAP shows no popup, only analytics.
                case StoreManager.BuyResult.FailedIAPCancelled:
                    // Analytics [ON_PURCHASE_CANCEL]
                    if (NinjaAnalyticsManager.Instance != null)
                        NinjaAnalyticsManager.Instance.PurchaseCancel("OfferItem", itemData);
                    break;
				case StoreManager.BuyResult.FailedFriendsNeeded:
					// The friend count stays 0 unless the social manager is authenticated and has
					// a friends list. For example, needing 5 friends with 2 known gives needMore
					// 3; without a login the full 5 is passed.
					int friendsCount = 0;
					if (RunnerSocialManager.Instance != null && RunnerSocialManager.Instance.IsAuthenticated() && 
					    RunnerSocialManager.Instance.PlayerProfile != null && RunnerSocialManager.Instance.PlayerProfile.Friends != null)
					{
						friendsCount = RunnerSocialManager.Instance.PlayerProfile.Friends.Count;
					}
					int friendsNeeded = itemData.GetFriendsNeeded(RunnerApp.Instance.PlayerProfile);
					int needMore = friendsNeeded - friendsCount;
					FacebookInvite(needMore);

					// Analytics [ON_PURCHASE_FAILED]
					if (NinjaAnalyticsManager.Instance != null)
						NinjaAnalyticsManager.Instance.PurchasedFail("OfferItem", itemData, result, "need more friends");
                    break;
            }
        });
    }

	private void FacebookInvite(int needed)
	{
		if (RunnerSocialManager.Instance != null)
		{
			if (RunnerSocialManager.Instance.IsAuthenticated())
			{
				// Analytics [SOCIAL_INVITE]
				if (NinjaAnalyticsManager.Instance != null)
					NinjaAnalyticsManager.Instance.UserSocialTryInviteFriends("OfferItem");

                // Once the dialog ends, InvitedFriends receives the number of friends invited.
                RunnerSocialManager.Instance.ShowInviteFriends(InvitedFriends);
			}
			else
			{
                // The invite is deferred: OnAuthenticated, subscribed in OnEnable, opens it once
                // the login reports success.
                _invitePending = true;
                RunnerSocialManager.Instance.Authenticate();

				// Analytics [ON_AUTHENTICATION_FACEBOOK]
				if (NinjaAnalyticsManager.Instance != null)
					NinjaAnalyticsManager.Instance.UserSocialTryAuthenticate("OfferItem");
			}
		}
	}

    private void OnAuthenticated(bool success)
    {
        // A failed login clears the pending invite without showing it. A login that this popup did
        // not start leaves the flag false, so it shows nothing but still reports to analytics.
        if (success && _invitePending)
            RunnerSocialManager.Instance.ShowInviteFriends(InvitedFriends);
        _invitePending = false;

        // Analytics [AUTHENTICATION_FACEBOOK]
        if (NinjaAnalyticsManager.Instance != null)
            NinjaAnalyticsManager.Instance.UserSocialAuthenticated(success, "OfferItem");
    }

    private void InvitedFriends(int invited)
    {
        // A count of zero is reported to analytics as a cancelled dialog; either way the follow-up
        // popup opens.
        if (invited == 0)
        {
            // Analytics [CLOSE_INVITE_FRIENDS]
            if (NinjaAnalyticsManager.Instance != null)
                NinjaAnalyticsManager.Instance.UserSocialFriendsInviteCanceled("OfferItem");
        }
        else
        {
            // Analytics [CLOSE_INVITE_FRIENDS]
            if (NinjaAnalyticsManager.Instance != null)
                NinjaAnalyticsManager.Instance.UserSocialFriendsInvited(invited, "OfferItem");
        }

        // Invitation ended, show after-invite popup
        _popupController.ShowPopup(_socialAfterInviteFriendsTitleTextId, _socialAfterInviteFriendsDescTextId, _socialAfterInviteFriendsButtonWaitTextId, _socialAfterInviteFriendsButtonInviteMoreTextId);
        // Each of the two handlers removes both, so a single button press on the follow-up popup
        // detaches the pair.
        _popupController.EventLeftButtonClick += OnCancelInvitedFriendsPopup;
        _popupController.EventRightButtonClick += OnInviteAgain;
    }

    private void OnCancelInvitedFriendsPopup()
    {
        _popupController.EventLeftButtonClick -= OnCancelInvitedFriendsPopup;
        _popupController.EventRightButtonClick -= OnInviteAgain;
    }

    /// <summary>
    /// Repeats the invite through FacebookInvite, which authenticates again if needed, then
    /// detaches both button handlers as the left button does.
    /// </summary>
    private void OnInviteAgain()
    {
        FacebookInvite(0);
        _popupController.EventLeftButtonClick -= OnCancelInvitedFriendsPopup;
        _popupController.EventRightButtonClick -= OnInviteAgain;
    }

    private void ShowIapProcessingPopup(bool processing)
    {
		// The wait popup's visibility mirrors the processing flag.
		_waiMessageController.gameObject.SetActive(processing);
		if (!processing)
            StoreManager.Instance.IapProcessing -= ShowIapProcessingPopup;
    }

    #endregion
}

/*
 * Runs the pet screen, which has a two-row scrolling list of pending eggs, owned pets, empty slots
 * and an add-slot button, and a single-row list for picking a pet to fuse during evolve. Awake
 * subscribes to events from the egg, pet-info, evolve and timer controllers, and Start subscribes
 * to store purchases and builds the list. Every purchase goes through OnBuyItem or BuyTopBarItem
 * and StoreManager.Buy, and a soft-currency shortfall leads to an offer of a currency pack.
 * Evolving runs OnEvolveSelected, then OnTargetEvolveSelected, then OnConfirmBuyEvolve; a
 * successful purchase plays _timeAction, which ends in EvolveAnimFinished. Each popup flow
 * subscribes to the shared PopupController's left and right buttons, and whichever handler runs
 * removes both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PetUIController : MonoBehaviour
{
    [SerializeField]
    private UIDraggablePanel _dragPanel;
    [SerializeField]
    private Transform _listAnchor;
    [SerializeField]
    private UIDraggablePanel _dragPanelEvolve;
    [SerializeField]
    private Transform _listAnchorEvolve;
    [SerializeField]
    private Transform _evolveItemAnchor;
    [SerializeField]
    private UILabel _evolvePetName;
    [SerializeField]
    private UISprite _evolveColorBG;

    [SerializeField]
    private GameObject _allPetsGroup;
    [SerializeField]
    private GameObject _evolvePetGroup;

    [SerializeField]
    private GameObject _listItem;
    [SerializeField]
    private GameObject _addSlotListItem;
    [SerializeField]
    private GameObject _emptySlotListItem;
    [SerializeField]
    private GameObject _hatchEggListItem;

    [SerializeField]
    private UILabel _softCurrencyLabel;
    [SerializeField]
    private UILabel _eggPriceLabel;
    /// <summary>
    /// Coins credited when a pet is sold in OnSellPet; Awake also passes this value to the pet info
    /// panel so both show the same amount.
    /// </summary>
    [SerializeField]
    private int _sellPetPrize = 100;
    /// <summary>
    /// Base coin cost of finishing an unready egg early; HatchPrice adds a charge for the remaining
    /// time to it.
    /// </summary>
    [SerializeField]
    private int _hatchEggPrice = 2000;
    [SerializeField]
    private PopupController _popupController;
    [SerializeField]
    private WaitMessagePopupController _waiMessageController;
    [SerializeField]
    private EggUIController _eggUIController;
    [SerializeField]
    private PetInfoUIController _petInfoUIController;
    [SerializeField]
    private PetInfoUIController _petEvolveSuccessUIController;
    [SerializeField]
    private PetEvolveUIController _petEvolveUIController;

    [SerializeField]
    private TimeActionController _timeAction;
    [SerializeField]
    private GameObjectToggle _screenFlash;

    [SerializeField]
    private string storeNoEnoughCoinsMessageTextId;
    [SerializeField]
    private string storeNoEnoughCoinsTitleTextId;
    [SerializeField]
    private string storePurchaseFailTitleTextId;
    [SerializeField]
    private string storePurchaseFailMessageTextId;
    [SerializeField]
    private string storePurchaseSucessTitleTextId;
    [SerializeField]
    private string storePurchaseSucessMessageTextId;
    [SerializeField]
    private string storeItemDescriptionTitleTextId;
    [SerializeField]
    private SFXData _purchaseSucess;
    #pragma warning disable 649
    /// <summary>
    /// Sorted in place by Amount every time FindMinimalPack runs, so its stored order does not
    /// persist.
    /// </summary>
    [SerializeField]
    private List<StoreItemSoftCurrency> _currencyOfferPacks;
    #pragma warning restore 649
    [SerializeField]
    private GameObject _cancelEvolveGroup;
    [SerializeField]
    private GameObject _backGroup;
    [SerializeField]
    private StoreItemData _topBarItem;

    [SerializeField]
    private StoreItemData _petEgg;
    [SerializeField]
    private StoreItemData _rarePetEgg;
    [SerializeField]
    private StoreItemData _petSlotStoreItem;
    [SerializeField]
    private StoreItemData _petEvolveStoreItem;

    private bool _started;
    private bool _refreshNeeded;
    /// <summary>
    /// Pack picked by NotEnoughCoins and bought by BuyOfferedCurrencyPack if the player accepts the
    /// popup.
    /// </summary>
    private StoreItemSoftCurrency _offeredCurrencyPack;

    private bool _showContinueButton;
    /// <summary>
    /// True while the evolve screen is waiting for the player to pick a pet to consume;
    /// OnTargetEvolveSelected ignores taps while it is false, and a successful evolve or
    /// CancelEvolve clears it.
    /// </summary>
    private bool _selectPetToEvolve;
    /// <summary>
    /// The pet being upgraded. It is set by OnEvolveSelected and read by the evolve list builder,
    /// the target selection and EvolveAnimFinished.
    /// </summary>
    private PetData _petToEvolve;
    /// <summary>
    /// The pet chosen to be consumed. It is set in OnTargetEvolveSelected before the evolve
    /// purchase popup opens, and EvolveAnimFinished removes one copy of it.
    /// </summary>
    private PetData _petToConsume;
    /// <summary>
    /// Preview model shown on the evolve screen; each OnEvolveSelected destroys the previous
    /// instance before it creates a new one.
    /// </summary>
    private GameObject _evolveModel;

    /// <summary>
    /// While this is set, LateUpdate eases the horizontal scrollbar toward _targetScroll; a card
    /// drag clears it through StopAutoScroll.
    /// </summary>
    private bool _scrollToPet;
    private float _targetScroll;
    /// <summary>
    /// Width of the list content beyond the visible clip width. ScrollToPet divides a card's x
    /// offset by it to get a 0..1 scroll value.
    /// </summary>
    private float _scrollWidth;
    /// <summary>
    /// x offset of the most recently placed card for each pet. BuildHorizontalList fills it and
    /// ScrollToPet reads it, so the list must be built before scrolling.
    /// </summary>
    private Dictionary<PetData, float> _petScrollPos;

    /// <summary>
    /// Equipped pet as last recorded by CheckEquippedChanged.
    /// </summary>
    private PetData _currentEquipped;
    /// <summary>
    /// Chooses where Home goes: the home screen when true, the store otherwise.
    /// </summary>
    private bool _backToHome;

    /// <summary>
    /// The egg being hatched or finished. The popup callbacks, HatchEggNow,
    /// FinishSelectedPendingItem and OnCollectEgg all act on this shared value, so only one egg
    /// flow can be in progress at a time.
    /// </summary>
    private PendingItem _pendingItem;
    private HatchSlotListItem _currentListItem;

    /// <summary>
    /// Pet reported by the egg controller's receive event; OnCollectEgg scrolls to it after
    /// rebuilding the list.
    /// </summary>
    private PetData _collectedPet;

    /// <summary>
    /// Keeps the open-egg tip to one showing per instance of this screen.
    /// </summary>
    private bool _openEggTipDisplayed;
    /// <summary>
    /// Set when the open-egg tip is shown, so the first egg collected afterwards also shows the
    /// pets tip.
    /// </summary>
    private bool _showPetsTapTutorial;

    /// <summary>
    /// Unity calls this after a scene loads; it reapplies the continue and back settings that
    /// RunnerApp holds.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        Setup(RunnerApp.Instance.ShowContinueButton, RunnerApp.Instance.BackToHome);
    }

    public void Setup(bool showContinueButton, bool backToHome)
    {
        // Stored for Home, which passes the continue flag back to the store screen.
        _showContinueButton = showContinueButton;
        _backToHome = backToHome;
        _eggPriceLabel.text = _petEgg.GetSoftCurrencyCost(RunnerApp.Instance.PlayerProfile).ToString();
    }

    /// <summary>
    /// Skips the update when RunnerApp has not been created, such as during teardown.
    /// </summary>
    private void UpdateCurrencyIndicator()
    {
        if (RunnerApp.Instance != null)
        {
            _softCurrencyLabel.text = RunnerApp.Instance.PlayerProfile.SoftCurrency.ToString();
        }
    }

    private void Awake()
    {
        // A player with no equipped pet has all pending items replaced by one fresh egg, which is
        // then saved, so the screen always opens with an egg to hatch.
        if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null)
        {
            RunnerApp.Instance.PlayerProfile.PendingItems.Clear();
            RunnerApp.Instance.PlayerProfile.PendingItems.Add((_petEgg as StoreItemEgg).CreateEggPendingItem());
            RunnerApp.Instance.SaveGame();
        }
        _petInfoUIController.SetSellPetPrize(_sellPetPrize);
        // These handlers connect the child controllers to this screen: egg hatching and
        // collection, pet info actions, the evolve purchase confirmation and the end of the evolve
        // animation.
        _eggUIController.EventAllCollected += OnCollectEgg;
        _eggUIController.EventReceiveItem += OnReceiveItem;
        _petInfoUIController.EventEquip += OnEquip;
        _petInfoUIController.EventEvolve += OnEvolveSelected;
        _petInfoUIController.EventSell += OnSellPet;
        _petInfoUIController.EventBuyEgg += BuyEgg;
        _petEvolveSuccessUIController.EventEquip += OnEquip;
        _petEvolveUIController.EventConfirmBuyEvolve += OnConfirmBuyEvolve;
        _timeAction.FinishedEvent += EvolveAnimFinished;
        // Removed again in OnDestroy, because the profile can outlive this screen and would
        // otherwise keep calling a destroyed object.
        RunnerApp.Instance.PlayerProfile.EventSoftCurrencyChanged += OnCoinsChanged;
        _petScrollPos = new Dictionary<PetData, float>();
    }

    private void OnCoinsChanged(int totalCoins, int added)
    {
        UpdateCurrencyIndicator();
    }

    private void Update()
    {
        if (_refreshNeeded)
        {
            UpdateCurrencyIndicator();
            ListItems();
            _refreshNeeded = false;
        }
        // Shows the open-egg tip once, when the player has no pet and the first pending egg's
        // timer has run out. This reads PendingItems[0], so the list must hold at least one item
        // while no pet is equipped, which Awake ensures.
        if (!_openEggTipDisplayed && RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null && RunnerApp.Instance.PlayerProfile.PendingItems != null)
        {
            if (RunnerApp.Instance.PlayerProfile.PendingItems[0].RemaningTime().TotalSeconds <= 0)
            {
                _openEggTipDisplayed = true;
                ShowOpenEggTip();
            }
        }
    }

    private void OnDestroy()
    {
        // StoreManager and RunnerApp may already be destroyed when this scene unloads, so each is
        // checked before unsubscribing.
        if (StoreManager.Instance != null)
        {
            StoreManager.Instance.EventPendingItemBought -= OnPendingItemBought;
        }
        if (RunnerApp.Instance != null)
        {
            RunnerApp.Instance.PlayerProfile.EventSoftCurrencyChanged -= OnCoinsChanged;
        }
    }

    private void Start()
    {
        if (StoreManager.Instance != null)
        {
            StoreManager.Instance.EventPendingItemBought += OnPendingItemBought;
        }
        // ListItems must run before ScrollToEquipped, because it fills _petScrollPos and
        // _scrollWidth; CheckEquippedChanged records the current pet as the starting point for
        // later comparisons.
        ListItems();
        SetupButtons();
        UpdateCurrencyIndicator();
        CheckEquippedChanged();
        ScrollToEquipped();
        ShowFinishEggTip();
    }

    private void ShowFinishEggTip()
    {
        if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null)
        {
            // Shown right away, with zero delay, while the player still has no pet.
            TipSystemManager.Instance.ShowTip("FinishEggTip", 0f);    
        }
    }

    private void ShowOpenEggTip()
    {
        if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null)
        {
            TipSystemManager.Instance.ShowTip("OpenEggTip", 0f);
            _showPetsTapTutorial = true;
        }
    }

    private void FinishPendingEgg()
    {
        // Acts only on the first pending egg and the first hatch card under the list anchor, which
        // is the top-left card because eggs are laid out first.
        if (RunnerApp.Instance.PlayerProfile.PendingItems != null && RunnerApp.Instance.PlayerProfile.PendingItems.Count  > 0)
        {
            HatchEgg(RunnerApp.Instance.PlayerProfile.PendingItems[0], _listAnchor.GetComponentInChildren<HatchSlotListItem>());    
        }
    }

    private void OpenPendingEgg()
    {
        // Same steps as FinishPendingEgg: the first pending egg is passed to HatchEgg together
        // with the first hatch card.
        if (RunnerApp.Instance.PlayerProfile.PendingItems != null && RunnerApp.Instance.PlayerProfile.PendingItems.Count  > 0)
        {
            HatchEgg(RunnerApp.Instance.PlayerProfile.PendingItems[0], _listAnchor.GetComponentInChildren<HatchSlotListItem>());    
        }
    }

    private void ShowPetsTip()
    {
        // Shown only once the player owns exactly one pet and has it equipped, which is the state
        // right after the first egg hatches.
        if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() != null && RunnerApp.Instance.PlayerProfile.GetTotalPetsCount() == 1)
        {
            TipSystemManager.Instance.ShowTip("AboutPetsTip", 5);
        }
    }

    private void ShowEvolveTip()
    {
        TipSystemManager.Instance.ShowTip("AboutEvolveTip", 5);
    }

    private void SetupButtons()
    {
        // Starts in the all-pets mode: the cancel-evolve controls are hidden and the back controls
        // shown.
        _cancelEvolveGroup.SetActive(false);
        _backGroup.SetActive(true);
    }

    private void ListItems()
    {
        ShowItems();
        // Bounds are measured after the rebuild. For example, content 2000 wide in a clip 800 wide
        // gives _scrollWidth 1200.
        _dragPanel.RestrictWithinBounds(true);
        _scrollWidth = _dragPanel.bounds.size.x - _dragPanel.panel.clipRange.z;
    }

    private void ListItemsEvolve()
    {
        ShowItemsEvolve();
        // The evolve list is reset to its start on every rebuild, unlike the main list, which
        // keeps its scroll position.
        _dragPanelEvolve.ResetPosition();
        _dragPanelEvolve.RestrictWithinBounds(true);
    }

    private void LateUpdate()
    {
        if (_scrollToPet)
        {
            // The lerp factor scales with frame time. With speed 4 and a 0.016 s frame, each frame
            // covers about 6.4% of the remaining gap, so the motion slows as it nears the target.
            _dragPanel.horizontalScrollBar.scrollValue = Mathf.Lerp(_dragPanel.horizontalScrollBar.scrollValue, _targetScroll, GameTime.DeltaTime * _autoScrollSpeed);
            // Lerp alone only gets closer and closer to the target, so the value is snapped to it
            // within 0.0001 and auto-scroll ends.
            if (Mathf.Abs(_targetScroll - _dragPanel.horizontalScrollBar.scrollValue) < 0.0001f)
            {
                _dragPanel.horizontalScrollBar.scrollValue = _targetScroll;
                _scrollToPet = false;
            } 
        }
        // Forces the clip range's y back to zero on both panels so the horizontal lists cannot
        // drift vertically.
        if (_dragPanel.panel.clipRange.y != 0)
        {
            _dragPanel.panel.clipRange = new Vector4(_dragPanel.panel.clipRange.x, 0, _dragPanel.panel.clipRange.z,
                                                     _dragPanel.panel.clipRange.w);
        }
        if (_dragPanelEvolve.panel != null)
        {
            if (_dragPanelEvolve.panel.clipRange.y != 0)
            {
                _dragPanelEvolve.panel.clipRange = new Vector4(_dragPanelEvolve.panel.clipRange.x, 0, _dragPanelEvolve.panel.clipRange.z,
                                                               _dragPanelEvolve.panel.clipRange.w);
            }
        }
    }

    /// <summary>
    /// Called by StoreManager for pending-item purchases. Only eggs get the egg-success popup,
    /// while every such purchase refreshes the existing cards.
    /// </summary>
    private void OnPendingItemBought(StoreItemData itemData)
    {
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.ItemPurchased("PetStore", itemData);
        }
        if (itemData is StoreItemEgg)
        {
			_popupController.ShowPopup(Localization.Localize("genericPopupTitle"), Localization.Localize("petEggPurchaseSuccess"), _popupController.PopupOkTextId);
        }
        RefreshItems();
    }

    private void BuyTopBarItem()
    {
        if (StoreManager.Instance == null)
        {
            return;
        }
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.TryPurchaseItem("PetStore", _topBarItem);
        }
        if (_topBarItem.IsIap)
        {
            // Only IAP purchases show the wait overlay; ShowIapProcessingPopup removes this
            // subscription when processing ends.
            StoreManager.Instance.IapProcessing += ShowIapProcessingPopup;
        }
        StoreManager.Instance.Buy(_topBarItem, delegate(StoreManager.BuyResult result, StoreItemData itemData)
        {
            switch (result)
            {
                case StoreManager.BuyResult.Succeeded:
                    // IAP items other than eggs get the generic success popup, and eggs get the
                    // egg-specific one further down, so each success shows one popup.
                    if (itemData.IsIap)
                    {
                        if (!(itemData is StoreItemEgg))
                            _popupController.ShowPopup(storePurchaseSucessTitleTextId, storePurchaseSucessMessageTextId,
                                                       _popupController.PopupOkTextId);
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySoundEffect(_purchaseSucess, 1);
                    }
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.ItemPurchased("PetStore", itemData);
                    }
                    // Eggs skip RefreshItems here; other successful purchases refresh the card
                    // states.
                    if (itemData is StoreItemEgg)
                    {
						_popupController.ShowPopup(Localization.Localize("genericPopupTitle"), Localization.Localize("petEggPurchaseSuccess"), _popupController.PopupOkTextId);
                    }
                    else
                    {
                        RefreshItems();
                    }
                    break;
                // Every IAP-side failure shows the same popup and logs StoreManager's last IAP
                // error. A cancel only logs, and soft-currency results have no case here.
                case StoreManager.BuyResult.FailedAlreadyOwned:
                case StoreManager.BuyResult.FailedIAPDisabled:
                case StoreManager.BuyResult.FailedIAPError:
                case StoreManager.BuyResult.FailedIAPErrorProductInfo:
                    _popupController.ShowPopup(storePurchaseFailTitleTextId, storePurchaseFailMessageTextId, _popupController.PopupOkTextId);
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.PurchasedFail("PetStore", itemData, result, StoreManager.Instance.LastIapError);
                    }
                    break;
                case StoreManager.BuyResult.FailedIAPCancelled:
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.PurchaseCancel("PetStore", itemData);
                    }
                    break;
            }
        }, 1);
    }

    /// <summary>
    /// listItem is the card to refresh on success and may be null; every call shown in this screen
    /// passes null.
    /// </summary>
    private void OnBuyItem(StoreItemData item, PetListItem listItem)
    {
        if (StoreManager.Instance == null)
        {
            return;
        }
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.TryPurchaseItem("PetStore", item);
        }
        if (item.IsIap)
        {
            StoreManager.Instance.IapProcessing += ShowIapProcessingPopup;
        }
        StoreManager.Instance.Buy(item, delegate(StoreManager.BuyResult result, StoreItemData itemData)
        {
            switch (result)
            {
                case StoreManager.BuyResult.Succeeded:
                    // Each success case below matches the purchased item's type: an evolve
                    // purchase starts the animation timer that ends in EvolveAnimFinished, and
                    // slot or egg purchases rebuild the list so the new cards appear.
                    if (listItem != null)
                        listItem.Refresh();
                    // Unlike BuyTopBarItem, eggs bought here get the generic success popup.
                    if (itemData.IsIap || itemData is StoreItemEgg)
                    {
                        _popupController.ShowPopup(storePurchaseSucessTitleTextId, storePurchaseSucessMessageTextId,
                                                   _popupController.PopupOkTextId);
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySoundEffect(_purchaseSucess, 1);
                    }
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.ItemPurchased("PetStore", itemData);
                    }
                    if (itemData is StoreItemEvolve)
                    {
                        _timeAction.Play();
                    }
                    if (itemData is StoreItemPetSlot)
                    {
                        ListItems();
                    }
                    if (itemData is StoreItemEgg)
                    {
                        ListItems();
                    }
                    break;
                case StoreManager.BuyResult.FailedCostSoftCurrency:
                    // The evolve popup is closed first so the shortfall popup is not stacked on
                    // it. The shortfall is cost minus balance, so a cost of 2000 with 1500 coins
                    // gives 500.
                    _petEvolveUIController.Hide();
                    var fullPrice = itemData.GetSoftCurrencyCost(RunnerApp.Instance.PlayerProfile);
                    var missingCoins = fullPrice - RunnerApp.Instance.PlayerProfile.SoftCurrency;
                    NotEnoughCoins(missingCoins);
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.PurchasedFail("PetStore", itemData, result, "no enough coins");
                    }
                    break;
                case StoreManager.BuyResult.FailedAlreadyOwned:
                case StoreManager.BuyResult.FailedIAPDisabled:
                case StoreManager.BuyResult.FailedIAPError:
                case StoreManager.BuyResult.FailedIAPErrorProductInfo:
                    _popupController.ShowPopup(storePurchaseFailTitleTextId, storePurchaseFailMessageTextId,
                                               _popupController.PopupOkTextId);
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.PurchasedFail("PetStore", itemData, result, StoreManager.Instance.LastIapError);
                    }
                    break;
                case StoreManager.BuyResult.FailedIAPCancelled:
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.PurchaseCancel("PetStore", itemData);
                    }
                    break;
            }
        }, 1);
    }

    /// <summary>
    /// Subscribed to StoreManager.IapProcessing for the length of one IAP purchase; it shows the
    /// wait overlay while processing and removes itself once processing stops.
    /// </summary>
    private void ShowIapProcessingPopup(bool processing)
    {
        _waiMessageController.gameObject.SetActive(processing);
        if (!processing)
        {
            StoreManager.Instance.IapProcessing -= ShowIapProcessingPopup;
        }
    }

    /// <summary>
    /// Picks the smallest pack whose Amount is strictly greater than the coins needed. With packs
    /// of 500, 1200 and 3000 and 500 needed, it returns 1200. When the bigger-currency preference
    /// is set, or no pack is large enough, it returns the largest pack, which requires at least one
    /// pack to be configured.
    /// </summary>
    private StoreItemSoftCurrency FindMinimalPack(int coinsNeeded)
    {
        _currencyOfferPacks.Sort((StoreItemSoftCurrency x, StoreItemSoftCurrency y) =>
        {
            return x.Amount.CompareTo(y.Amount);
        });
        bool biggerCurrencyEnabled = PlayerPrefs.GetInt(RunnerController.BiggerCurrencyEnabledSaveKey, 0) == 1;
        if (!biggerCurrencyEnabled)
        {
            foreach (StoreItemSoftCurrency softCurrency in _currencyOfferPacks)
            {
                if (softCurrency.Amount > coinsNeeded)
                {
                    return softCurrency;
                }
            }
        }
        return _currencyOfferPacks.Last();
    }

    private void NotEnoughCoins(int coinsDiff)
    {
        _offeredCurrencyPack = FindMinimalPack(coinsDiff);
        var descriptionKey = _offeredCurrencyPack.GetDescription(RunnerApp.Instance.PlayerProfile);
        // The localized message takes the missing coin count as {0} and the offered pack's
        // localized description as {1}.
        var message = string.Format(Localization.Localize(storeNoEnoughCoinsMessageTextId), coinsDiff, Localization.Localize(descriptionKey));
        _popupController.ShowPopup(storeNoEnoughCoinsTitleTextId, message, _popupController.PopupNoTextId, _popupController.PopupYesTextId);
        // The left (No) button only unsubscribes, and the right (Yes) button buys the offered
        // pack.
        _popupController.EventLeftButtonClick += OnCancelPopup;
        _popupController.EventRightButtonClick += BuyOfferedCurrencyPack;
    }

    private void OnCancelPopup()
    {
        // Both handlers are removed together so that a later popup shown through the same
        // controller cannot trigger this offer's actions.
        _popupController.EventLeftButtonClick -= OnCancelPopup;
        _popupController.EventRightButtonClick -= BuyOfferedCurrencyPack;
    }

    private void BuyOfferedCurrencyPack()
    {
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.PressedYesOfferedPack(_offeredCurrencyPack);
        }
        // The pack goes through the normal purchase path, so its own failures get the usual
        // popups; passing null means no card needs refreshing.
        OnBuyItem(_offeredCurrencyPack, null);
        _popupController.EventLeftButtonClick -= OnCancelPopup;
        _popupController.EventRightButtonClick -= BuyOfferedCurrencyPack;
    }

    private void RefreshItems()
    {
        // Updates the existing main-list cards in place without rebuilding, so scroll positions
        // and _petScrollPos stay valid.
        PetListItem[] items = _listAnchor.GetComponentsInChildren<PetListItem>();
        foreach (PetListItem item in items)
        {
            item.Refresh();
        }
    }

    public void ScrollToEquipped()
    {
        var pet = RunnerApp.Instance.PlayerProfile.GetEquippedPet();
        ScrollToPet(pet);
    }

    public void StopAutoScroll()
    {
        _scrollToPet = false;
    }

    /// <summary>
    /// The target is the pet's stored x offset minus 30% of the clip width, so the card sits inside
    /// the view instead of at its left edge. For example, x 1000 with clip width 800 gives 760, and
    /// 760 / 1200 gives about 0.633. Clamp01 keeps it within 0..1.
    /// </summary>
    public void ScrollToPet(PetData pet)
    {
        if (pet == null)
        {
            return;
        }
        float scrollValue;

        if (_petScrollPos.TryGetValue(pet, out scrollValue))
        {
            scrollValue -= _dragPanel.panel.clipRange.z * 0.3f;
            _targetScroll = Mathf.Clamp01(scrollValue / _scrollWidth);
            _scrollToPet = true;
        }
        else
        {
            // A pet with no card, such as one not owned or not shown because slots are full, only
            // logs a warning and does not scroll.
            Debug.LogWarning("Pet not found " + pet);
        }

    }

    private void RefreshEvolveItems()
    {
        PetListItem[] items = _listAnchorEvolve.GetComponentsInChildren<PetListItem>();
        foreach (PetListItem item in items)
        {
            item.Refresh();
        }
    }

    private void ShowItems()
    {
        if (RunnerApp.Instance != null)
        {
            foreach (Transform child in _listAnchor)
            {
                Destroy(child.gameObject);
            }
            // Destroyed rows stay until the frame ends; detached, they are left out of the list's bounds.
            _listAnchor.DetachChildren();
            float posX = 0;
            BuildHorizontalList(RunnerApp.Instance.Pets, ref posX);
        }
    }

    private void ShowItemsEvolve()
    {
        if (RunnerApp.Instance != null)
        {
            // Old cards are destroyed before the list is rebuilt, matching ShowItems.
            foreach (Transform child in _listAnchorEvolve)
            {
                Destroy(child.gameObject);
            }
            // Destroyed rows stay until the frame ends; detached, they are left out of the list's bounds.
            _listAnchorEvolve.DetachChildren();
            float posX = 0;
            var similar = PetManager.Instance.PossibleCombinations(_petToEvolve);
            // Candidates the player owns more copies of come first, because y's count is compared
            // to x's, which sorts in descending order.
            similar.Sort((PetData x, PetData y) => {
				var xcount = RunnerApp.Instance.PlayerProfile.PetCount(x);
				return RunnerApp.Instance.PlayerProfile.PetCount(y).CompareTo(xcount);
			});
            // When there is more than one candidate, the row starts at a fixed negative offset
            // instead of 0.
            if (similar.Count > 1)
            {
                posX = -0.21795756f;
            }
            BuildHorizontalListEvolve(similar, ref posX);
        }
    }

    private void BuildHorizontalListEvolve(List<PetData> items, ref float posX)
    {
        for (int i = 0; i < items.Count; i++)
        {
            GameObject slotObj = InstantiateListItemSingle(ref posX, _listItem, _listAnchorEvolve);
            PetListItem itemListItem = slotObj.GetComponent<PetListItem>();
            // The card for the pet being evolved is set up with the flag true, and each card's tap
            // goes to OnTargetEvolveSelected.
            itemListItem.Setup(items[i], _petToEvolve == items[i]);
            itemListItem.PetDetailEvent += OnTargetEvolveSelected;
        }
    }

    /// <summary>
    /// Lays pending eggs, owned pets, empty slots and the add-slot button out in two rows. Even
    /// slot indices go on the top row and advance posX by one item width; odd indices go on the
    /// bottom row at the same x as the item above, so every column holds two cards. For example,
    /// with 1 egg, 2 pets and petSlots 4, indices 0..3 fill two columns and the add-slot button
    /// starts a third column on top.
    /// </summary>
    private void BuildHorizontalList(List<PetData> items, ref float posX)
    {
        //two lists one up one down
        GameObject listItemObj;
        // Holds the x of the current column for the bottom row; the top row advances posX itself.
        float vposXdown = posX;

        //include empty slots
        int petSlots = RunnerApp.Instance.PlayerProfile.PetSlots + RunnerApp.Instance.PlayerProfile.PendingItems.Count;
        // slot counts cards placed so far across eggs, pets and empty slots. Because petSlots adds
        // the pending egg count to the profile's slots, eggs never use up pet capacity.
        int slot = 0;

        //add eggs to hatch
        foreach (PendingItem itemPending in RunnerApp.Instance.PlayerProfile.PendingItems)
        {

            //show one item up, one down, always starting upside
            if (slot % 2 == 0)
            {
                // Saves the column's x before the top card advances posX, so the next odd slot
                // lands directly below it.
                vposXdown = posX;
                listItemObj = InstantiateListItem(ref posX, _hatchEggListItem, _listAnchor, false);
            }
            else
            {
                listItemObj = InstantiateListItem(ref vposXdown, _hatchEggListItem, _listAnchor);
            }
            HatchSlotListItem listItem = listItemObj.GetComponent<HatchSlotListItem>();
            listItem.Setup(itemPending);
            // Tapping an egg card passes the pending item and that card to HatchEgg.
            listItem.TapCardEvent += HatchEgg;
            listItem.ScrollStartedEvent += StopAutoScroll;

            slot++;
        }

        for (int i = 0; i < items.Count; i++)
        {
            // Each owned copy of a pet gets its own card. Copies beyond the slot limit are not
            // shown, because the inner loop stops when slot reaches petSlots.
            if (slot <= petSlots)
            {
                //for every unique pet
                var petCount = RunnerApp.Instance.PlayerProfile.PetCount(items[i]);
                //do not add more pets than slots
                for (int j = 0; j < petCount && slot < petSlots; j++, slot++)
                {

                    //show one item up, one down, always starting upside
                    if (slot % 2 == 0)
                    {
                        vposXdown = posX;
                        listItemObj = InstantiateListItem(ref posX, _listItem, _listAnchor, false);
                    }
                    else
                    {
                        listItemObj = InstantiateListItem(ref vposXdown, _listItem, _listAnchor);
                    }

                    PetListItem listItem = listItemObj.GetComponent<PetListItem>();
                    listItem.Setup(items[i]);

                    listItem.PetDetailEvent += OnPetDetail;
                    listItem.ScrollStartedEvent += StopAutoScroll;
                    // The entry is overwritten for each copy, so scrolling targets the last card
                    // placed for that pet.
                    _petScrollPos[items[i]] = Mathf.Abs(listItemObj.transform.localPosition.x);
                }
            }
        }

        //all remaining slots are empty
        while (slot < petSlots)
        {
            // Places empty-slot cards in top-bottom pairs until every slot holds a card.
            for (int i = 0; i < 2 && slot < petSlots; i++, slot++)
            {
                //show one item up, one down, always starting upside
                if (slot % 2 == 0)
                {
                    vposXdown = posX;
                    listItemObj = InstantiateListItem(ref posX, _emptySlotListItem, _listAnchor, false);
                }
                else
                {
                    listItemObj = InstantiateListItem(ref vposXdown, _emptySlotListItem, _listAnchor);
                }
                EmptySlotListItem emptyListItem = listItemObj.GetComponent<EmptySlotListItem>();
                emptyListItem.TapSlotEvent += EmptySlotInfo;
                emptyListItem.ScrollStartedEvent += StopAutoScroll;
            }
        }

        // If petSlots is even, every column is full, so the button starts a new column on top. If
        // it is odd, the button goes under the last top card. For example, with petSlots 5, slot 4
        // sits alone on top and the button goes below it.
        if ((petSlots) % 2 == 0)
        {
            listItemObj = InstantiateListItem(ref posX, _addSlotListItem, _listAnchor, false);
        }
        else
        {
            listItemObj = InstantiateListItem(ref vposXdown, _addSlotListItem, _listAnchor);
        }
        AddSlotListItem emptyButtonListItem = listItemObj.GetComponent<AddSlotListItem>();
        emptyButtonListItem.AddSlotEvent += BuySlot;
        emptyButtonListItem.ScrollStartedEvent += StopAutoScroll;

    }

    /// <summary>
    /// Top-row items (vertical false) are raised by half their height and move posX forward by
    /// their scaled collider width. Bottom-row items are lowered by half their height and leave
    /// posX unchanged, which keeps the column shared.
    /// </summary>
    private GameObject InstantiateListItem(ref float posX, GameObject item, Transform parent, bool vertical = true)
    {
        GameObject listItemObj = Instantiate(item) as GameObject;
        listItemObj.transform.parent = parent;
        listItemObj.transform.localPosition = Vector3.zero;
        // Width and height come from the collider bounds times the local scale, so every prefab
        // needs a collider.
        float objWidth = listItemObj.collider.bounds.size.x * listItemObj.transform.localScale.x;
        float objHeight = listItemObj.collider.bounds.size.y * listItemObj.transform.localScale.y;
        if (vertical)
        {
            listItemObj.transform.Translate(new Vector3(posX, -objHeight / 2, 0));
        }
        else
        {
            listItemObj.transform.Translate(new Vector3(posX, objHeight / 2, 0));
            posX += objWidth;
        }
        return listItemObj;
    }

    /// <summary>
    /// Single-row version used by the evolve list: items sit on the row's centre line and each one
    /// moves posX forward by its width.
    /// </summary>
    private GameObject InstantiateListItemSingle(ref float posX, GameObject item, Transform parent)
    {
        GameObject listItemObj = Instantiate(item) as GameObject;
        listItemObj.transform.parent = parent;
        listItemObj.transform.localPosition = Vector3.zero;
        float objWidth = listItemObj.collider.bounds.size.x * listItemObj.transform.localScale.x;
        listItemObj.transform.Translate(new Vector3(posX, 0, 0));
        posX += objWidth;
        return listItemObj;
    }

    private void BuyEgg()
    {
        // Buying an egg is blocked until the player has a pet equipped.
        if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() != null)
        {
            OnBuyItem(_petEgg, null);
        }
    }

	/// <summary>
	/// Same rule as BuyEgg, applied to the rare egg item.
	/// </summary>
	private void BuyRareEgg()
	{
		if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() != null)
		{
			OnBuyItem(_rarePetEgg, null);
		}
	}

    private void BuySlot()
    {
        OnBuyItem(_petSlotStoreItem, null);
    }

    private void OnPetDetail(PetData petData)
    {
        _petInfoUIController.Show(petData, _petEgg, false);
    }

    /// <summary>
    /// Both remaining-time parts are truncated to whole numbers, and TotalMinutes already includes
    /// the hours. For example, 1 h 30 m remaining gives 1 × 100 + 90 × 20 = 1900, so with the base
    /// 2000 the price is 3900.
    /// </summary>
    private int HatchPrice(PendingItem item)
    {
        var extraTimePrice = (int)item.RemaningTime().TotalHours * 100 + (int)item.RemaningTime().TotalMinutes * 20;
        return _hatchEggPrice + extraTimePrice;
    }

    private void HatchEgg(PendingItem item, HatchSlotListItem egg)
    {
        // Kept in fields because the popup buttons respond later and need to know which egg and
        // card they apply to.
        _pendingItem = item;
        _currentListItem = egg;

        if (item.RemaningTime().TotalSeconds > 0)
        {
            // A player with no pet yet has the egg finished for free by moving its ready time to
            // now.
            if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null)
            {
                _pendingItem.ReadyTime = DateTime.Now;
                RunnerApp.Instance.SaveGame();
                if (_currentListItem != null)
                {
                    _currentListItem.ShowFinishFeedback();
                }
            }
            else
            {
                var price = HatchPrice(item);
                var message = string.Format(Localization.Localize("petEggFinishNow"), price);
                // Otherwise the player is offered an early finish at the current price; the left
                // button declines and the right button pays.
                _popupController.ShowPopup(Localization.Localize("genericPopupTitle"), message, Localization.Localize("petEggFinishNowDeny"), Localization.Localize("petEggFinishNowConfirm"));
                _popupController.EventLeftButtonClick += OnCancelHatchEggPopup;
                _popupController.EventRightButtonClick += OnBuyHatchEggPopup;
            }
        }
        else
        {
            // A ready egg opens only if there is an empty slot; otherwise the popup offers to buy
            // a slot.
            if (RunnerApp.Instance.PlayerProfile.EmptySlots() > 0)
            {
                HatchEggNow();
            }
            else
            {
                _popupController.ShowPopup(Localization.Localize("genericPopupTitle"), Localization.Localize("petSlotNeeded"), Localization.Localize("popupNo"), Localization.Localize("popupGetIt"));
                _popupController.EventLeftButtonClick += OnCancelBuySlotPopup;
                _popupController.EventRightButtonClick += OnBuySlotPopup;
            }
        }
    }

    private void HatchEggNow()
    {
        if (_pendingItem != null)
        {
            var tier = PetData.PetTier.Common;
            // The tier defaults to Common when Data is empty; otherwise Data must name a PetTier
            // member exactly, or Enum.Parse throws.
            if (!String.IsNullOrEmpty(_pendingItem.Data))
            {
                tier = (PetData.PetTier) Enum.Parse(typeof (PetData.PetTier), _pendingItem.Data);
            }
            // An item named "rareEgg" opens with the rare egg data, and any other item with the
            // normal egg.
            _eggUIController.Show((_pendingItem.Item.Equals("rareEgg") ? _rarePetEgg : _petEgg) as StoreItemEgg, tier, true);
        }
    }

    private void OnCancelHatchEggPopup()
    {
        _popupController.EventLeftButtonClick -= OnCancelHatchEggPopup;
        _popupController.EventRightButtonClick -= OnBuyHatchEggPopup;
    }

    private void OnBuyHatchEggPopup()
    {
        _popupController.EventLeftButtonClick -= OnCancelHatchEggPopup;
        _popupController.EventRightButtonClick -= OnBuyHatchEggPopup;
        // Delays the purchase by 0.2 s. CancelInvoke first means repeated presses schedule it only
        // once, and Invoke looks the method up by name, so renaming FinishSelectedPendingItem
        // breaks this call.
        CancelInvoke("FinishSelectedPendingItem");
        Invoke("FinishSelectedPendingItem", 0.2f);
    }

    private void FinishSelectedPendingItem()
    {
        // The price is worked out again when the delayed call runs, so it reflects the remaining
        // time at that moment.
        int price = HatchPrice(_pendingItem);
        if (RunnerApp.Instance.PlayerProfile.SoftCurrency >= price)
        {
            // Coins are taken straight from the profile rather than through StoreManager; the egg
            // is marked ready and the game is saved.
            RunnerApp.Instance.PlayerProfile.SoftCurrency -= price;
            _pendingItem.ReadyTime = DateTime.Now;
            RunnerApp.Instance.SaveGame();
            if (_currentListItem != null)
            {
                _currentListItem.ShowFinishFeedback();
            }
        }
        else
        {
            // A shortfall goes to the same currency-pack offer that store purchases use.
            var missingCoins = price - RunnerApp.Instance.PlayerProfile.SoftCurrency;
            NotEnoughCoins(missingCoins);
        }
    }

    private void OnCancelBuySlotPopup()
    {
        _popupController.EventLeftButtonClick -= OnCancelBuySlotPopup;
        _popupController.EventRightButtonClick -= OnBuySlotPopup;
    }

    private void OnBuySlotPopup()
    {
        _popupController.EventLeftButtonClick -= OnCancelBuySlotPopup;
        _popupController.EventRightButtonClick -= OnBuySlotPopup;
        // The slot goes through OnBuyItem, and a successful slot purchase rebuilds the list.
        BuySlot();
    }

    private void EmptySlotInfo()
    {
        // Tapping an empty slot shows an information popup with a single button.
        _popupController.ShowPopup(Localization.Localize("genericPopupTitle"), Localization.Localize("petSlotDescription"), Localization.Localize("popupCool"));
    }

    private void OnSellPet(PetData petData)
    {
        // Selling is refused when the player owns fewer than two pets in total, so at least one
        // always remains.
        if (RunnerApp.Instance.PlayerProfile.GetTotalPetsCount() < 2)
        {
            return;
        }
        RunnerApp.Instance.PlayerProfile.SoftCurrency += _sellPetPrize;
        // A count of -1 removes one copy of the pet.
        RunnerApp.Instance.PlayerProfile.CollectPet(petData, -1);
        // If the last copy of the equipped pet was sold, equips the first pet still owned in
        // RunnerApp's pet order.
        if (petData == RunnerApp.Instance.PlayerProfile.GetEquippedPet() && RunnerApp.Instance.PlayerProfile.PetCount(petData) == 0)
        {
            foreach (PetData pet in RunnerApp.Instance.Pets)
            {
                if (RunnerApp.Instance.PlayerProfile.PetCount(pet) > 0)
                {
                    RunnerApp.Instance.PlayerProfile.SetPetEquipped(pet, true);
                    ScrollToEquipped();
                    break;
                }
            }
        }
        _petInfoUIController.Hide();
        RunnerApp.Instance.SaveGame();
        ListItems();
    }

    public void FlashScreen()
    {
        _screenFlash.EnableGameObject();
    }

    private void OnEquip(PetData petData)
    {
        // Saves the game before refreshing the UI, then updates whichever list is active: the main
        // list is also scrolled to the new pet, while the evolve list is only refreshed.
        RunnerApp.Instance.PlayerProfile.SetPetEquipped(petData, true);
        RunnerApp.Instance.SaveGame();
        _petInfoUIController.Hide();
        _petEvolveSuccessUIController.Hide();
        CheckEquippedChanged();
        if (_allPetsGroup.activeInHierarchy)
        {
            RefreshItems();
            ScrollToEquipped();
        }
        else
        {
            RefreshEvolveItems();
        }
    }

    private void OnReceiveItem(PetData pet)
    {
        // Stored so that OnCollectEgg, which fires once collection is done, knows which pet to
        // scroll to.
        _collectedPet = pet;
    }

    private void OnCollectEgg()
    {
        if (_pendingItem != null)
        {
            // Removes the egg that was just hatched; _pendingItem was set by HatchEgg before the
            // egg screen opened.
            RunnerApp.Instance.PlayerProfile.PendingItems.Remove(_pendingItem);
        }
        if (_allPetsGroup.activeInHierarchy)
        {
            ListItems();
            ScrollToPet(_collectedPet);
        }
        else
        {
            RefreshEvolveItems();
        }
        RunnerApp.Instance.SaveGame();
        if (_showPetsTapTutorial)
        {
            ShowPetsTip();
        }
    }

    /// <summary>
    /// Returns whether the equipped pet differs from the last one recorded, then records the
    /// current one.
    /// </summary>
    private bool CheckEquippedChanged()
    {
        var changed = _currentEquipped != RunnerApp.Instance.PlayerProfile.GetEquippedPet();
        _currentEquipped = RunnerApp.Instance.PlayerProfile.GetEquippedPet();
        return changed;
    }

    [SerializeField]
    private float _autoScrollSpeed = 4f;
    /// <summary>
    /// The pet to consume is always used up. On success the pet to evolve is also used up and the
    /// result is added, and equipping carries over to the result. On failure only the pet to consume
    /// is lost, and equipping falls back to the pet to evolve.
    /// </summary>
    private void EvolveAnimFinished()
    {
        // A null result means the evolve failed, and that decides which branch below runs.
        var newPet = PetManager.Instance.Evolve(_petToEvolve, _petToConsume);
        RunnerApp.Instance.PlayerProfile.CollectPet(_petToConsume, -1);
        if (newPet != null)
        {
            RunnerApp.Instance.PlayerProfile.CollectPet(_petToEvolve, -1);
            RunnerApp.Instance.PlayerProfile.CollectPet(newPet, 1);
            if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() == _petToConsume || RunnerApp.Instance.PlayerProfile.GetEquippedPet() == _petToEvolve)
            {
                RunnerApp.Instance.PlayerProfile.SetPetEquipped(newPet, true);
            }
            _selectPetToEvolve = false;
            FlashScreen();
            _petEvolveUIController.Hide();
            _petEvolveSuccessUIController.Show(newPet, _petEgg, false);
            // Returns to the all-pets view and rebuilds it so the new pet has a card and a scroll
            // position before ScrollToPet runs.
            SetupAllPetsUI();
            ListItems();
            ScrollToPet(newPet);
            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.PetUnlocked(RunnerApp.Instance.PlayerProfile.GetTotalUnlockedPets(), PlayerPrefs.GetInt("RunsCountSaveKey", 0));
            }
        }
        else
        {
            if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() == _petToConsume)
            {
                RunnerApp.Instance.PlayerProfile.SetPetEquipped(_petToEvolve, true);
            }
            _petEvolveUIController.Hide();
            // On failure the player stays on the evolve screen, and the candidate list is rebuilt
            // to reflect the consumed copy.
            ShowItemsEvolve();
            _popupController.ShowPopup("Evolve Fail", "This pet needs more fusions.\nTry to evolve again", "OK");
        }
        // Analytics gets the highest-tier pet after either outcome.
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.EvolvePet(RunnerApp.Instance.PlayerProfile.GetMaxTierPet());
        }
        RunnerApp.Instance.SaveGame();
    }

    private void OnEvolveSelected(PetData petData)
    {
        _petToEvolve = petData;
        _selectPetToEvolve = true;
        _petInfoUIController.Hide();
        // Replaces any earlier preview model so only one stays under the anchor.
        Destroy(_evolveModel);
        _evolveModel = Instantiate(_petToEvolve.PetPreviewPrefab) as GameObject;
        _evolveModel.transform.parent = _evolveItemAnchor;
        _evolveModel.transform.localPosition = Vector3.zero;
        _evolvePetName.text = _petToEvolve.Name;
        _evolveColorBG.color = PetManager.Instance.TierColor(_petToEvolve.Tier);
        SetupEvolvePetUI();
        ListItemsEvolve();
        // Shows the evolve tip one second later; Invoke finds ShowEvolveTip by name.
        Invoke("ShowEvolveTip", 1);

    }

    private void OnTargetEvolveSelected(PetData petData)
    {
        if (_selectPetToEvolve)
        {
            var petCount = RunnerApp.Instance.PlayerProfile.PetCount(petData);
            // Fusing a pet with itself needs at least two copies, one kept and one consumed. With
            // only one copy, the info panel opens instead, with its flag set to true.
            if (_petToEvolve == petData)
            {
                if (petCount > 1)
                {
                    _petToConsume = petData;
                    _petEvolveUIController.Show(_petToConsume, _petToEvolve, _petEvolveStoreItem);
                }
                else
                {
                    _petInfoUIController.Show(petData, _petEgg, true);
                }
            }
            else if (petCount > 0)
            {
                _petToConsume = petData;
                _petEvolveUIController.Show(_petToConsume, _petToEvolve, _petEvolveStoreItem);
            }
            else
            {
                _petInfoUIController.Show(petData, _petEgg, false);
            }
        }
    }

    private void OnConfirmBuyEvolve()
    {
        // A successful purchase starts the evolve animation in OnBuyItem; a shortfall closes the
        // evolve popup and offers coins.
        OnBuyItem(_petEvolveStoreItem, null);
    }

    private void CancelEvolve()
    {
        // Leaving evolve mode makes later evolve-list taps do nothing, and the main cards are
        // refreshed in place.
        _selectPetToEvolve = false;
        SetupAllPetsUI();
        RefreshItems();
    }

    private void SetupAllPetsUI()
    {
        // The all-pets and evolve groups are always switched together, and OnEquip and
        // OnCollectEgg check _allPetsGroup to tell which mode is active.
        _allPetsGroup.SetActive(true);
        _evolvePetGroup.SetActive(false);
        _cancelEvolveGroup.SetActive(false);
        _backGroup.SetActive(true);
    }

    private void SetupEvolvePetUI()
    {
        _allPetsGroup.SetActive(false);
        _evolvePetGroup.SetActive(true);
        _cancelEvolveGroup.SetActive(true);
        _backGroup.SetActive(false);
    }

    private void Home()
    {
        // Leaving is blocked until a pet is equipped, so a new player must hatch the first egg
        // before going anywhere.
        if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null)
        {
            return;
        }
        if (RunnerApp.Instance != null)
        {
            if (_backToHome)
            {
                RunnerApp.Instance.Home();
            }
            else
            {
                // Goes back to the store with the stored continue flag and no category.
                RunnerApp.Instance.Store(_showContinueButton, string.Empty);
            }
        }
    }

    private void Run()
    {
        if (RunnerApp.Instance != null)
        {
            // Restarts the level straight from this screen.
            RunnerApp.Instance.RestartLevel();
        }
    }

    private void ScrollToBank()
    {
        // Like Home, blocked until a pet is equipped; it opens the store at its currency category.
        if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null)
        {
            return;
        }
        if (RunnerApp.Instance != null)
        {
			RunnerApp.Instance.Store(_showContinueButton, StoreUIController.CurrencyCategory);
        }
    }
}

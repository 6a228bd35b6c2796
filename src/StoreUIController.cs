/*
 * Builds the store screen as a scrolling column of rows taken from StoreManager's categories, and
 * records each category's distance from the top so the panel can ease itself to it. Each row's
 * buy, equip, describe and scroll-start events come back here. Purchases go through
 * StoreManager.Buy, whose callback switches on BuyResult to show popups, play sound, log
 * analytics, refresh rows, or offer a coin pack or friend invites. Popup button handlers are added
 * just before each popup is shown, and each handler removes both of its pair. Event handlers set
 * _refreshNeeded, and Update does the rebuild on the next frame. Start reads the values passed to
 * Setup, so they must be set before Start to affect the first build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoreUIController : MonoBehaviour 
{
	[SerializeField] private UIDraggablePanel _dragPanel;
	[SerializeField] private Transform _listAnchor;
	[SerializeField] private GameObject _verticalList;
	[SerializeField] private GameObject _listItemPreviewList;
	[SerializeField] private GameObject _listItemPreviewOnlyList;
	[SerializeField] private GameObject _listItem;
	[SerializeField] private GameObject _listItemCategory;	
	[SerializeField] private GameObject _listItemSingleDescription;	
	[SerializeField] private GameObject _listItemPetDescription;	
	[SerializeField] private UILabel _softCurrencyLabel;
	[SerializeField] private PopupController _popupController;
	[SerializeField] private WaitMessagePopupController _waiMessageController;
	[SerializeField] private MisteryBoxUIController _misteryBoxUIController;
	[SerializeField] private EggUIController _eggUIController;
	[SerializeField] private string storeNoEnoughCoinsMessageTextId;
	[SerializeField] private string storeNoEnoughCoinsTitleTextId;
	[SerializeField] private string storePurchaseFailTitleTextId;
	[SerializeField] private string storePurchaseFailMessageTextId;
	[SerializeField] private string storePurchaseSucessTitleTextId;
	[SerializeField] private string storePurchaseSucessMessageTextId;
	[SerializeField] private string storeItemDescriptionTitleTextId;
	[SerializeField] private SFXData _purchaseSucess;
	[SerializeField] private StoreItemPreviewUIController _storeItemPreviewUIController;
	[SerializeField] private List<StoreItemSoftCurrency> _currencyOfferPacks;
	[SerializeField] private float _autoScrollSpeed = 0.1f;
	[SerializeField] private GameObject _runAgainGroup;
	[SerializeField] private GameObject _backGroup;
	[SerializeField] private string _socialAfterInviteFriendsTitleTextId = "socialAfterInviteFriendsTitle";
	[SerializeField] private string _socialAfterInviteFriendsDescTextId = "socialAfterInviteFriendsDesc";
	[SerializeField] private string _socialAfterInviteFriendsButtonWaitTextId = "socialAfterInviteFriendsButtonWait";
	[SerializeField] private string _socialAfterInviteFriendsButtonInviteMoreTextId = "socialAfterInviteFriendsButtonInviteMore";
	[SerializeField] private StoreItemData _topBarItem;
	
	/// <summary>
	/// Content height minus visible clip height, in the same local units as _categoryScrollPos;
	/// ScrollToCategory divides by it to get a 0..1 scrollbar value.
	/// </summary>
	private float _scrollHeight;
	/// <summary>
	/// While true, LateUpdate eases the vertical scrollbar toward _targetScroll each frame.
	/// </summary>
	private bool _scrollToCategory = false;
	private float _targetScroll;
  	/// <summary>
  	/// Category name to the absolute distance from the top of the list to that category. Each
  	/// ShowItems overwrites entries by name and never clears the dictionary.
  	/// </summary>
  	private Dictionary<string,float> _categoryScrollPos;  
  	
  	/// <summary>
  	/// Category to scroll to after every ListItems call, until StopAutoScroll empties it.
  	/// </summary>
  	private string _initialCategory;
	private bool _started = false;
	
	/// <summary>
	/// Set by event handlers; Update rebuilds the whole list once, on the next frame.
	/// </summary>
	private bool _refreshNeeded;
	/// <summary>
	/// Pack chosen by NotEnoughCoins and bought by BuyOfferedCurrencyPack if the player accepts.
	/// </summary>
	private StoreItemSoftCurrency _offeredCurrencyPack;
	/// <summary>
	/// True while an invite waits for authentication; OnAuthenticated consumes it.
	/// </summary>
	private bool _invitePending;
	
	private bool _showContinueButton;
	
	/// <summary>
	/// Category names used as keys into _categoryScrollPos by ScrollToBank and ScrollToBoosts.
	/// </summary>
	public static readonly string CurrencyCategory = "storeItemCategoryCurrency";
	public static readonly string UgradesCategory = "storeItemCategoryUpgrades";	
	
	void OnLevelWasLoaded( int level )
	{ 
		// Takes the continue-button flag and starting category from the app singleton.
		Setup(RunnerApp. Instance.ShowContinueButton, RunnerApp.Instance.StoreCategory);
	}
	
	/// <summary>
	/// Stores the values only; they take effect when SetupButtons and ListItems next run. An empty
	/// category means no automatic scroll.
	/// </summary>
	public void Setup(bool showContinueButton, string initialCategory = "")
	{
		_initialCategory = initialCategory;
		_showContinueButton = showContinueButton;
	}
	
	private void UpdateCurrencyIndicator()
	{
		if (RunnerApp.Instance != null) {
			_softCurrencyLabel.text = RunnerApp.Instance.PlayerProfile.SoftCurrency.ToString();
		}
	}
	
	/// <summary>
	/// Unlike most other methods, this one reads RunnerApp.Instance without a null check, so the
	/// app singleton must exist before the store wakes.
	/// </summary>
	void Awake()
	{
		_categoryScrollPos = new Dictionary<string, float>();
		
		if(MissionsController.Instance != null){			
			MissionsController.Instance.MissionCompleted += OnMissionCompleted;
		}
		
		_misteryBoxUIController.EventReceiveItem += OnReceiveItem;
		
		_eggUIController.EventAllCollected += OnCollectAllEgg;
		
		RunnerApp.Instance.PlayerProfile.EventSoftCurrencyChanged += OnCoinsChanged;
	}

	private void OnCoinsChanged(int totalCoins, int added)
	{
		UpdateCurrencyIndicator();
	}

	/// <summary>
	/// StopAutoScroll runs first because it empties _initialCategory; otherwise ListItems would
	/// scroll back to the starting category on every rebuild.
	/// </summary>
	void Update()
	{
		if(_refreshNeeded){
			StopAutoScroll();
			UpdateCurrencyIndicator();
			ListItems();
			_refreshNeeded = false;
		}
	}
	
	/// <summary>
	/// Each singleton is null-checked because it may already be destroyed when this object is torn
	/// down.
	/// </summary>
	void OnDestroy()
	{
		if(MissionsController.Instance != null){			
			MissionsController.Instance.MissionCompleted -= OnMissionCompleted;
		}	
		
		if(StoreManager.Instance != null){
			StoreManager.Instance.EventPendingItemBought -= OnPendingItemBought;
		}
		
		if(RunnerSocialManager.Instance != null){
			RunnerSocialManager.Instance.EventAuthenticated -= OnAuthenticated;
		}
		
		if(RunnerApp.Instance != null){
			RunnerApp.Instance.PlayerProfile.EventPetEquiped -= RefreshPetItem;
			RunnerApp.Instance.PlayerProfile.EventSoftCurrencyChanged -= OnCoinsChanged;
		}
	}
	
	private void OnMissionCompleted(IMission mission){		
		_refreshNeeded = true;
	}
	
	/// <summary>
	/// Subscriptions are added before the first build so purchases and pet changes that arrive
	/// later reach this screen.
	/// </summary>
	void Start()
	{	
		if(StoreManager.Instance != null){
			StoreManager.Instance.EventPendingItemBought += OnPendingItemBought;
		}
		
		if(RunnerSocialManager.Instance != null){
			RunnerSocialManager.Instance.EventAuthenticated += OnAuthenticated;
		}	
		
		RunnerApp.Instance.PlayerProfile.EventPetEquiped += RefreshPetItem;
	
		ListItems();
		
		SetupButtons();		
		
		UpdateCurrencyIndicator();
		
		if(RunnerApp.Instance.PlayerProfile.GetEquippedPet() != null){
			TipSystemManager.Instance.ShowTip("MorePetsTip", 5f);
		}
	}
	
	/// <summary>
	/// The run-again group and the back group are shown mutually exclusively.
	/// </summary>
	private void SetupButtons(){
		_runAgainGroup.SetActive(_showContinueButton);
		_backGroup.SetActive(!_showContinueButton);
	}
	
	/// <summary>
	/// Rows are created first; bounds and scroll height are measured only after that, because they
	/// depend on the new rows.
	/// </summary>
	private void ListItems() 
	{		
		ShowItems();		

		// Make sure it's up to date
		_dragPanel.RestrictWithinBounds(true);		
		// Example: content 3.0 tall with a clip height of 1.2 gives a scroll height of 1.8.
		_scrollHeight = _dragPanel.bounds.size.y - _dragPanel.panel.clipRange.w;		
		
		if(!string.IsNullOrEmpty(_initialCategory)){
			ScrollToCategory(_initialCategory);
		}
	}
	
	/// <summary>
	/// Converts a stored offset to a scrollbar fraction; for example 0.9 / 1.8 = 0.5. Clamp01 holds
	/// offsets beyond the end at 1. An unknown category only logs a warning and leaves any current
	/// scroll running.
	/// </summary>
	public void ScrollToCategory(string category)
	{
		Debug.Log("Scroll to " + category);
		
		float scrollpos = 0f;
		if(_categoryScrollPos.TryGetValue(category , out scrollpos)){
			_targetScroll = Mathf.Clamp01(scrollpos / _scrollHeight);
			_scrollToCategory = true;
		}
		else{
			Debug.LogWarning("Category not found " + category);
		}
	}

	/// <summary>
	/// Sets a scroll target of 0, the top of the list, where the pet row is placed when a pet is
	/// equipped.
	/// </summary>
	public void ScrollToTop() {
		_targetScroll = 0f;
		_scrollToCategory = true;
	}
	
	public void ScrollToBank() {
		ScrollToCategory(CurrencyCategory);
	}	
	
	private void ScrollToBoosts() {
		ScrollToCategory(UgradesCategory);
	}
				
	/// <summary>
	/// Called when the user starts dragging any row, so manual scrolling overrides the automatic
	/// ease. Clearing _initialCategory also keeps later rebuilds from jumping back.
	/// </summary>
	public void StopAutoScroll() 
	{
		this._scrollToCategory = false;
		this._initialCategory = string.Empty;
	}	
	
	void LateUpdate()
	{
		if(_scrollToCategory){
			// Lerp with t = DeltaTime * _autoScrollSpeed closes a fixed fraction of the gap each
			// frame; at 0.1 and 0.016 s that is 0.16% of the remaining distance.
			_dragPanel.verticalScrollBar.scrollValue = Mathf.Lerp(_dragPanel.verticalScrollBar.scrollValue, _targetScroll, GameTime.DeltaTime * _autoScrollSpeed);			
			// Because the ease approaches its target but never reaches it exactly, the value snaps
			// to the target once within 0.0001 and scrolling stops.
			if(Mathf.Abs(_targetScroll - _dragPanel.verticalScrollBar.scrollValue) < 0.0001f){
				_dragPanel.verticalScrollBar.scrollValue = _targetScroll;
				this._scrollToCategory = false;
			}
		}
		
		// Work-around for locked clip ranges after Unity5 update		
		if(_dragPanel.panel.clipRange.x != 0){
			_dragPanel.panel.clipRange  = new Vector4(0f,  _dragPanel.panel.clipRange.y, _dragPanel.panel.clipRange.z,  _dragPanel.panel.clipRange.w );
		}
	}
	
	/// <summary>
	/// Handles purchases that StoreManager finishes outside a Buy callback. Eggs prompt the player
	/// to open the pets screen, equipables refresh every row, and mystery boxes open the box UI.
	/// </summary>
	private void OnPendingItemBought(StoreItemData itemData)
	{   
		if(NinjaAnalyticsManager.Instance != null) {
			NinjaAnalyticsManager.Instance.ItemPurchased("Store", itemData);
		}
			
		if(itemData is StoreItemEgg) { //Warn player that he can check the egg
			_popupController.ShowPopup("genericPopupTitle", "petEggPurchaseSuccessCheckIt", "popupNo", "popupCheckNow");
			_popupController.EventLeftButtonClick += OnCancelCheckEggPopup;
			_popupController.EventRightButtonClick += OnConfirmCheckEggPopup;
		}
		else if(itemData is IEquipableStoreItem ) {
			RefreshItems();
		}
		else if(itemData is StoreItemMysteryBox ) {			
			_misteryBoxUIController.Show(1, false);
		}
	}

	/// <summary>
	/// Both handlers are removed whichever button is pressed, so they do not fire for a later popup
	/// that reuses the controller.
	/// </summary>
	private void OnCancelCheckEggPopup(){
		_popupController.EventLeftButtonClick -= OnCancelCheckEggPopup;
		_popupController.EventRightButtonClick -= OnConfirmCheckEggPopup;
	}
	
	private void OnConfirmCheckEggPopup(){
		_popupController.EventLeftButtonClick -= OnCancelCheckEggPopup;
		_popupController.EventRightButtonClick -= OnConfirmCheckEggPopup;
		// Opens the pets screen with both flags false.
		RunnerApp.Instance.PetsScreen(false, false);
	}
	
	/// <summary>
	/// Same flow as OnBuyItem, but for the fixed _topBarItem and with no list row to update.
	/// Results that are not listed, including coin and friend shortfalls, fall through with no
	/// action.
	/// </summary>
	private void BuyTopBarItem() 
	{
		if(StoreManager.Instance == null){
			return;
		}		
		
		if(NinjaAnalyticsManager.Instance != null) {
			NinjaAnalyticsManager.Instance.TryPurchaseItem("Store", _topBarItem);
		}
		
		// The processing handler is added before Buy so the wait overlay can show during the store
		// call. ShowIapProcessingPopup removes itself when processing ends.
		if(_topBarItem.IsIap){
			StoreManager.Instance.IapProcessing += ShowIapProcessingPopup;
		}
		
		StoreManager.Instance.Buy(_topBarItem, delegate(StoreManager.BuyResult result, StoreItemData itemData) {	
			switch (result){
			case StoreManager.BuyResult.Succeeded:
				if(itemData.IsIap){
					_popupController.ShowPopup(storePurchaseSucessTitleTextId, storePurchaseSucessMessageTextId, _popupController.PopupOkTextId);
				}	
				
				if(SoundManager.Instance != null){
					SoundManager.Instance.PlaySoundEffect(_purchaseSucess, 1);
				}	
				if(NinjaAnalyticsManager.Instance != null) {
					NinjaAnalyticsManager.Instance.ItemPurchased("Store", itemData);
				}
				
				if(itemData is StoreItemEgg) {
					_popupController.ShowPopup("genericPopupTitle", "petEggPurchaseSuccessCheckIt", "popupNo", "popupCheckNow");
					_popupController.EventLeftButtonClick += OnCancelCheckEggPopup;
					_popupController.EventRightButtonClick += OnConfirmCheckEggPopup;
				}else{
					RefreshItems();
				}
			break;
			case StoreManager.BuyResult.FailedAlreadyOwned:
			case StoreManager.BuyResult.FailedIAPDisabled:
			case StoreManager.BuyResult.FailedIAPError:
			case StoreManager.BuyResult.FailedIAPErrorProductInfo:
				_popupController.ShowPopup(storePurchaseFailTitleTextId, storePurchaseFailMessageTextId, _popupController.PopupOkTextId);
				if(NinjaAnalyticsManager.Instance != null) {
						NinjaAnalyticsManager.Instance.PurchasedFail("Store", itemData, result, StoreManager.Instance.LastIapError);
					}
			break;
			case StoreManager.BuyResult.FailedIAPCancelled:
				if(NinjaAnalyticsManager.Instance != null) {
					NinjaAnalyticsManager.Instance.PurchaseCancel("Store", itemData);
				}
			break;
			}
		});
	}
	   
	/// <summary>
	/// listItem is null when the purchase comes from the offered-pack popup, so every use of it is
	/// null-checked.
	/// </summary>
	private void OnBuyItem(StoreItemData item, StoreListItem listItem) {
		
		if(StoreManager.Instance == null){
			return;
		}
		
		if(NinjaAnalyticsManager.Instance != null) {
			NinjaAnalyticsManager.Instance.TryPurchaseItem("Store", item);
		}
		
		if(item.IsIap){
			StoreManager.Instance.IapProcessing += ShowIapProcessingPopup;
		}
		
		StoreManager.Instance.Buy(item, delegate(StoreManager.BuyResult result, StoreItemData itemData) {
			switch (result){
			case StoreManager.BuyResult.Succeeded:
				// An equipable purchase can change the state of other rows, so all rows refresh;
				// otherwise only the bought row does.
				if(itemData is IEquipableStoreItem ){
					RefreshItems();
				}
				else if(listItem != null){
					listItem.Refresh();
				}
				
				if(listItem != null){
					listItem.ShowBuyFeedback();
				}
				
				if(itemData.IsIap){
					_popupController.ShowPopup(storePurchaseSucessTitleTextId, storePurchaseSucessMessageTextId, _popupController.PopupOkTextId);
				}	
				
				if(SoundManager.Instance != null){
					SoundManager.Instance.PlaySoundEffect(_purchaseSucess, 1);
				}
					
				if(NinjaAnalyticsManager.Instance != null) {
					NinjaAnalyticsManager.Instance.ItemPurchased("Store", itemData);
				}
				
				if(itemData is StoreItemMysteryBox) {			
					_misteryBoxUIController.Show(1, false);
					
				}	
				if(itemData is StoreItemEgg ) {//Warn player that he can check the egg
					_popupController.ShowPopup("genericPopupTitle", "petEggPurchaseSuccessCheckIt", "popupNo", "popupCheckNow");
					_popupController.EventLeftButtonClick += OnCancelCheckEggPopup;
					_popupController.EventRightButtonClick += OnConfirmCheckEggPopup;
				}
				// Free coins are granted through an AdColony rewarded video for the app's zone. If
				// no video is available, a failure is logged and a literal-text popup is shown.
				if(itemData is  StoreItemFreeCoins ) {			
					if(AdColony.IsV4VCAvailable(RunnerApp.AdColonyZoneId))
					{
					    AdColony.ShowV4VC(true, RunnerApp.AdColonyZoneId);
					}
					else
					{
						if(NinjaAnalyticsManager.Instance != null) {
							NinjaAnalyticsManager.Instance.WatchVideoFail();
						}
						_popupController.ShowPopup("Free Coins", "Not Avaliable yet, try again.", _popupController.PopupOkTextId);
					}				
				}
			break;
			case StoreManager.BuyResult.FailedCostSoftCurrency:				
				// Example: cost 500 with 320 coins owned gives diff 180, which picks the pack
				// offered to the player.
				int cost = itemData.GetSoftCurrencyCost(RunnerApp.Instance.PlayerProfile);
				int diff = cost - RunnerApp.Instance.PlayerProfile.SoftCurrency;
				NotEnoughCoins(diff);
				if(NinjaAnalyticsManager.Instance != null) {
					NinjaAnalyticsManager.Instance.PurchasedFail("Store", itemData, result, "no enough coins");
				}
			break;
			case StoreManager.BuyResult.FailedAlreadyOwned:
			case StoreManager.BuyResult.FailedIAPDisabled:
			case StoreManager.BuyResult.FailedIAPError:
			case StoreManager.BuyResult.FailedIAPErrorProductInfo:
				_popupController.ShowPopup(storePurchaseFailTitleTextId, storePurchaseFailMessageTextId, _popupController.PopupOkTextId);
				if(NinjaAnalyticsManager.Instance != null) {
					NinjaAnalyticsManager.Instance.PurchasedFail("Store", itemData, result, StoreManager.Instance.LastIapError);
				}
			break;
			case StoreManager.BuyResult.FailedIAPCancelled:
				if(NinjaAnalyticsManager.Instance != null) {
					NinjaAnalyticsManager.Instance.PurchaseCancel("Store", itemData);
				}
			break;
			case StoreManager.BuyResult.FailedFriendsNeeded:				
				// Counts zero friends unless the player is authenticated and the friends list is
				// loaded. Example: 5 needed with 2 friends gives 3.
				int numFriends = 0;
				if(RunnerSocialManager.Instance != null && RunnerSocialManager.Instance.IsAuthenticated() && RunnerSocialManager.Instance.PlayerProfile != null && RunnerSocialManager.Instance.PlayerProfile.Friends != null){
					numFriends = RunnerSocialManager.Instance.PlayerProfile.Friends.Count;
				}
				int needed = itemData.GetFriendsNeeded(RunnerApp.Instance.PlayerProfile);
				int friendsDiff = needed - numFriends;
				FacebookInvite(friendsDiff);
				if(NinjaAnalyticsManager.Instance != null) {
					NinjaAnalyticsManager.Instance.PurchasedFail("Store", itemData, result, "need more friends");
				}
			break;
			}
		});
	}
	
	/// <summary>
	/// If the player is authenticated, the invite dialog opens at once. Otherwise authentication
	/// starts and _invitePending lets OnAuthenticated open the dialog later. Without a social
	/// manager, nothing happens.
	/// </summary>
	private void FacebookInvite(int needed)
	{
		if(RunnerSocialManager.Instance != null) {
			if(RunnerSocialManager.Instance.IsAuthenticated()){
				if(NinjaAnalyticsManager.Instance != null) {
					NinjaAnalyticsManager.Instance.UserSocialTryInviteFriends("Store");
				}					
				
				RunnerSocialManager.Instance.ShowInviteFriends(delegate(int invited) {InvitedFriends(invited);} );	
			}else{
				_invitePending = true;
				RunnerSocialManager.Instance.Authenticate();
			
				if(NinjaAnalyticsManager.Instance != null) {
					NinjaAnalyticsManager.Instance.UserSocialTryAuthenticate("Store");
				}		
			}
		}
	}
	
	/// <summary>
	/// The pending flag is cleared even on failure, so a later unrelated login does not open the
	/// invite dialog.
	/// </summary>
	private void OnAuthenticated(bool success)
	{
		if(success && _invitePending)
		{
			RunnerSocialManager.Instance.ShowInviteFriends(delegate(int invited) {InvitedFriends(invited);});	
		}
			
		_invitePending = false;
		
		if(NinjaAnalyticsManager.Instance != null) {
			NinjaAnalyticsManager.Instance.UserSocialAuthenticated(success, "Store");
		}
	}
	
	/// <summary>
	/// A count of zero is logged as a cancelled invite. In either case the follow-up popup offers
	/// to wait or to invite more.
	/// </summary>
	private void InvitedFriends(int invited)
	{		
		if(invited == 0){
			if(NinjaAnalyticsManager.Instance != null) {
				NinjaAnalyticsManager.Instance.UserSocialFriendsInviteCanceled("Store");
			}
		}else{
			if(NinjaAnalyticsManager.Instance != null) {
				NinjaAnalyticsManager.Instance.UserSocialFriendsInvited(invited, "Store");
			}
		}
		
		_popupController.ShowPopup(_socialAfterInviteFriendsTitleTextId, _socialAfterInviteFriendsDescTextId, _socialAfterInviteFriendsButtonWaitTextId, _socialAfterInviteFriendsButtonInviteMoreTextId);
		_popupController.EventLeftButtonClick += OnCancelInvitedFriendsPopup;
		_popupController.EventRightButtonClick += OnInviteAgain;
	}
	
	private void OnCancelInvitedFriendsPopup(){
		_popupController.EventLeftButtonClick -= OnCancelInvitedFriendsPopup;
		_popupController.EventRightButtonClick -= OnInviteAgain;
	}
	
	/// <summary>
	/// Restarts the invite flow, then removes both popup handlers like the cancel path does.
	/// </summary>
	private void OnInviteAgain(){
		FacebookInvite(0);
		
		_popupController.EventLeftButtonClick -= OnCancelInvitedFriendsPopup;
		_popupController.EventRightButtonClick -= OnInviteAgain;
	}
		
	/// <summary>
	/// Only owned equipables are equipped. The game is saved, and all rows refresh so each one
	/// shows its new equipped state.
	/// </summary>
	private void OnEquipItemEvent(StoreItemData item, StoreListItem listItem) {		
		IEquipableStoreItem equipable = item as IEquipableStoreItem;
		if (equipable != null && equipable.Owned(RunnerApp.Instance.PlayerProfile)) {
			equipable.Equip(RunnerApp.Instance.PlayerProfile);
			RunnerApp.Instance.SaveGame();
			RefreshItems();
			
			listItem.ShowBuyFeedback();
		}
	}
	
	/// <summary>
	/// Removes itself from the egg event, so it runs at most once per subscription, then reopens
	/// the mystery box UI.
	/// </summary>
	private void ResumeMysteryBox() {	
		_eggUIController.EventAllCollected -= ResumeMysteryBox;
		_misteryBoxUIController.Show();	
	}
	
	/// <summary>
	/// Runs when all eggs are collected. If a pet is equipped and exactly two pets are owned, the
	/// list scrolls to the top, where the pet row sits.
	/// </summary>
	private void OnCollectAllEgg(){
		if(RunnerApp.Instance.PlayerProfile.GetEquippedPet() != null && RunnerApp.Instance.PlayerProfile.GetTotalPetsCount() == 2){
			ScrollToTop();
		}
	}
	
	private void OnReceiveItem(StoreItemData item){
		RefreshItems();
	}
	
	/// <summary>
	/// Shows or hides the wait overlay to follow the IAP state. When processing ends it removes
	/// itself, so each Buy call adds one fresh subscription.
	/// </summary>
	private void ShowIapProcessingPopup(bool processing){		
		_waiMessageController.gameObject.SetActive(processing);
		
		if(!processing){
			StoreManager.Instance.IapProcessing -= ShowIapProcessingPopup;
		}
	}
	
	/// <summary>
	/// Sorts the serialized list in place, smallest Amount first. It returns the first pack that is
	/// strictly larger than the shortfall, or the largest pack when none is larger or when the
	/// bigger-packs pref is 1. Example with packs 100, 500 and 1000: a need of 180 gives 500, and a
	/// need of 1000 gives 1000. The list must hold at least one pack.
	/// </summary>
	private StoreItemSoftCurrency FindMinimalPack(int coinsNeeded) 
	{								
		// Sort offered pack by amount value
		_currencyOfferPacks.Sort(delegate(StoreItemSoftCurrency x, StoreItemSoftCurrency y) {return x.Amount.CompareTo(y.Amount);} );

		bool useBiggerPacks = PlayerPrefs.GetInt(RunnerController.BiggerCurrencyEnabledSaveKey, 0) == 1;
		if(!useBiggerPacks)
		{
			foreach(StoreItemSoftCurrency pack in _currencyOfferPacks){
				if(pack.Amount > coinsNeeded){
					return pack;
				}
			}
		}
		
		return _currencyOfferPacks.Last();
	}
	
	private void NotEnoughCoins(int coinsDiff) 
	{
		_offeredCurrencyPack = FindMinimalPack(coinsDiff);
		
		string descriptionKey = _offeredCurrencyPack.GetDescription(RunnerApp.Instance.PlayerProfile);
		
		// The localized template receives the shortfall as {0} and the localized pack description
		// as {1}.
		string message = string.Format(Localization.Localize(storeNoEnoughCoinsMessageTextId), coinsDiff, Localization.Localize(descriptionKey));
		
		// The left button is No and the right button is Yes; Yes buys the offered pack.
		_popupController.ShowPopup(storeNoEnoughCoinsTitleTextId, message,  _popupController.PopupNoTextId,  _popupController.PopupYesTextId);
		_popupController.EventLeftButtonClick += OnCancelPopup;
		_popupController.EventRightButtonClick += BuyOfferedCurrencyPack;
	}
	
	private void OnCancelPopup(){
		_popupController.EventLeftButtonClick -= OnCancelPopup;
		_popupController.EventRightButtonClick -= BuyOfferedCurrencyPack;
	}	
	
	private void BuyOfferedCurrencyPack(){
		
		if (NinjaAnalyticsManager.Instance != null) {
			NinjaAnalyticsManager.Instance.PressedYesOfferedPack(_offeredCurrencyPack);
		}
		
		OnBuyItem(_offeredCurrencyPack, null);		
		
		_popupController.EventLeftButtonClick -= OnCancelPopup;
		_popupController.EventRightButtonClick -= BuyOfferedCurrencyPack;		
		
	}
		
	/// <summary>
	/// Redraws the existing rows in place without rebuilding them, then updates the pet row.
	/// </summary>
	private void RefreshItems()
	{
		StoreListItem[] listItems = _listAnchor.GetComponentsInChildren<StoreListItem>();
		foreach(StoreListItem listItem in listItems){
			listItem.Refresh();
		}
		
		RefreshPetItem(null);
	}
	
	/// <summary>
	/// Also serves as the EventPetEquiped handler; it ignores its argument and reads the equipped
	/// pet. If a pet is equipped but no pet row was built, it schedules a full rebuild so the row
	/// appears.
	/// </summary>
	private void RefreshPetItem(PetData pet)
	{
		PetData currentPet = RunnerApp.Instance.PlayerProfile.GetEquippedPet();
		if(currentPet != null){
			StoreListItemPet petItem = _listAnchor.GetComponentInChildren<StoreListItemPet>();
			if(petItem != null){
				petItem.Setup(currentPet);
			}else{
				_refreshNeeded = true;
			}		
		}
	}
	
	private void OnMorePets(){
		if(RunnerApp.Instance != null){
			// Forwards the continue-button flag so the pets screen shows the same exit choice.
			RunnerApp.Instance.PetsScreen(_showContinueButton, false);
		}
	}
			
	/// <summary>
	/// Rows are laid out top-down. itemPos starts at 0 and grows more negative as each row is
	/// added, and all positions are local to _listAnchor.
	/// </summary>
	private void ShowItems() 
	{
		if (RunnerApp.Instance != null) {
						
			// Delete last buttons
			foreach (Transform child in _listAnchor) {
                Destroy(child.gameObject);                
            }	
			// Destroyed rows stay until the frame ends; detached, they are left out of the list's bounds.
			_listAnchor.DetachChildren();
			
			float itemPos = 0.0f;
			
			// Add pet display
			PetData currentPet = RunnerApp.Instance.PlayerProfile.GetEquippedPet();
			if(currentPet != null){
				GameObject petButton = InstantiateListItem(ref itemPos, _listItemPetDescription, _listAnchor);				
				StoreListItemPet petItem = petButton.GetComponent<StoreListItemPet>();
				petItem.Setup(currentPet);
				petItem.MorePetsEvent += OnMorePets;
				petItem.ScrollStartedEvent += this.StopAutoScroll;
			}
			
			foreach(StoreCategory category in Singleton<StoreManager>.Instance.StoreData.Categories){							
				// Without an equipped pet, the characters header is always shown and the eggs
				// header and eggs are hidden.
				bool isCharacters = category.Name == "storeItemCategoryCharacters" && currentPet == null;
				bool isEggs = category.Name == "storeItemCategoryEggs" && currentPet == null;				
				
				// should we create a category list item ?
				if((!category.HideCategoryName && !isEggs) || isCharacters){
					// Add category list item
					GameObject listItemButton = InstantiateListItem(ref itemPos, _listItemCategory, _listAnchor);
					StoreListCategory categoryItem = listItemButton.GetComponent<StoreListCategory>();					
					categoryItem.Setup(category.Name);
					categoryItem.ScrollStartedEvent += this.StopAutoScroll;
					
					// Dividing the world-space collider height by the lossy scale gives the height
					// in local units. The stored value is the distance to the header's top edge;
					// for a header centred at -1.0 with height 0.2, that is 0.9.
					float size = listItemButton.collider.bounds.size.y / listItemButton.transform.lossyScale.y;
					_categoryScrollPos[category.Name] = Mathf.Abs(listItemButton.transform.localPosition.y  + size / 2f);
				}
				else {
					// Still map the category scroll position so we can scroll as if there was a category.
					_categoryScrollPos[category.Name] = Mathf.Abs(itemPos);
				}
					
				// Should lists be placed horizontally?
				if(category.ListPreview){
					
					
					if(category.SingleDescriptionField){										
						if(isCharacters){
							// Moves the cursor a further 0.04 units down before the characters
							// strip when no pet is equipped.
							itemPos -= 0.04f;
						}
						
						// Add horizontal list
						VerticalStoreList vList = BuildHorizontalList(category.Items, ref itemPos, true);
						
						// Add description
						GameObject listItemButton = InstantiateListItem(ref itemPos, _listItemSingleDescription, _listAnchor);
						StoreListItem listItem = listItemButton.GetComponent<StoreListItem>();
						// The shared description row starts on the category's first item;
						// VListItemFocus switches it to whichever strip item gains focus. The
						// category must have at least one item.
						listItem.Setup(category.Items[0], false);						
						listItem.BuyItemEvent += OnBuyItem;
						listItem.ScrollStartedEvent += this.StopAutoScroll;
						listItem.ShowItemDescriptionEvent +=OnShowItemDescription;						
						listItem.EquipItemEvent += OnEquipItemEvent;
						
						vList.SetListData(new VerticalStoreList.VerticalListData(listItemButton,category.Items));
						vList.EventItemFocus +=VListItemFocus;
						
					}else{
						BuildHorizontalList(category.Items, ref itemPos, false);						
					}
				}else{
					// Add vertical list
					BuildVerticalList(category.Items, ref itemPos);
				}
			}
		}
		
	}
	
	/// <summary>
	/// The strip container takes one vertical slot in the main list. Its items use a separate
	/// horizontal cursor, and only visible items are added.
	/// </summary>
	private VerticalStoreList BuildHorizontalList(List<StoreItemData> items, ref float pos, bool previewOnly)
	{
		GameObject listItemAnchor = InstantiateListItem(ref pos,  _verticalList, _listAnchor);
		VerticalStoreList vList = listItemAnchor.GetComponent<VerticalStoreList>();
		
		pos+=.1f;
			
		float stripPos = 0f;
		foreach (StoreItemData itemData in items) {							
			if(itemData.GetVisible(RunnerApp.Instance.PlayerProfile)){
				GameObject listItemButton = InstantiateListItem(ref stripPos, previewOnly ? _listItemPreviewOnlyList : _listItemPreviewList, vList.ListTransform, false);
				StoreListItem listItem = listItemButton.GetComponent<StoreListItem>();
				
				if(previewOnly){
					listItem.SetupPreviewOnly(itemData);
				}
				else{
					listItem.Setup(itemData, true);
				}
									
				listItem.BuyItemEvent += OnBuyItem;
				listItem.ScrollStartedEvent += this.StopAutoScroll;
				listItem.ShowItemDescriptionEvent +=OnShowItemDescription;
				listItem.EquipItemEvent += OnEquipItemEvent;
				
				// Each item's x is stored in local units so the strip can scroll to that item.
				vList.AddObjectPos(listItemButton.transform.position.x / listItemButton.transform.lossyScale.x);
			}
		}
		
		vList.StartAutoScroll();		

		pos-=.1f;
		
		return vList;
	}
		
	/// <summary>
	/// Eggs are skipped when no pet is equipped, matching the hidden eggs header in ShowItems.
	/// </summary>
	private void BuildVerticalList(List<StoreItemData> items, ref float pos)
	{
		GameObject listItemButton;
		
		foreach (StoreItemData itemData in items) {
			
		    if (itemData is StoreItemEgg && RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null) {
				continue;
			}
			
			if(itemData.GetVisible(RunnerApp.Instance.PlayerProfile)){
				listItemButton = InstantiateListItem(ref pos,  _listItem, _listAnchor);
				StoreListItem listItem = listItemButton.GetComponent<StoreListItem>();
				listItem.Setup(itemData, false);						
				listItem.BuyItemEvent += OnBuyItem;
				listItem.ScrollStartedEvent += this.StopAutoScroll;
				listItem.ShowItemDescriptionEvent +=OnShowItemDescription;
				listItem.EquipItemEvent += OnEquipItemEvent;
			}
		}
	}
	
	/// <summary>
	/// A vertical row is centred half its height below the cursor, and the cursor then moves to the
	/// row's bottom edge. For example, pos 0 and height 0.4 place the row at -0.2 and leave pos at
	/// -0.4. A horizontal item is placed at pos, and pos then advances by the item's width.
	/// </summary>
	private GameObject InstantiateListItem(ref float pos, GameObject item, Transform parent, bool vertical = true)
	{		
		GameObject listItemButton = Instantiate (item) as GameObject;
		listItemButton.transform.parent= parent;
		listItemButton.transform.localPosition = Vector3.zero;
		
		// Size is the world-space collider bounds multiplied by the local scale.
		float width = listItemButton.collider.bounds.size.x * listItemButton.transform.localScale.x;
		float height = listItemButton.collider.bounds.size.y * listItemButton.transform.localScale.y;
		
		if(vertical){
			//Move down
			pos -= height / 2;
			listItemButton.transform.Translate(new Vector3(0,pos,0));		
			pos -= height / 2;
		}else{
			listItemButton.transform.Translate(new Vector3(pos,0,0));					
			pos+=width;
		}		
		
		return listItemButton;
	}
	
	/// <summary>
	/// Reuses the description row held in the list data and sets it up again for the item at the
	/// focused index.
	/// </summary>
	private void VListItemFocus(VerticalStoreList.VerticalListData data, int index){
		if(data != null){
			StoreListItem listItem = data.GameObjectData.GetComponent<StoreListItem>();
			listItem.Setup(data.ListData[index] as StoreItemData, false);
			listItem.ShowBuyFeedback();
		}
	}

	/// <summary>
	/// Items flagged Preview open the preview screen; all others show their text description in a
	/// popup.
	/// </summary>
	void OnShowItemDescription( StoreItemData itemData, StoreListItem listItem ) {
		
		if(itemData.Preview){
			_storeItemPreviewUIController.Show(itemData);
		}else{
			_popupController.ShowPopup(storeItemDescriptionTitleTextId, itemData.GetDescription(RunnerApp.Instance.PlayerProfile), _popupController.PopupOkTextId);
		}
	}
	
	/// <summary>
	/// Does nothing when the app singleton is absent.
	/// </summary>
	private void Home() {
		if (RunnerApp.Instance != null) {
			RunnerApp.Instance.Home();
		}
	}
	
	/// <summary>
	/// Restarts the level through the app singleton, and does nothing when it is absent.
	/// </summary>
	private void Continue(){		
		if (RunnerApp.Instance != null) {
			RunnerApp.Instance.RestartLevel();
		}
	}
}

/*
 * Runs store purchases for soft-currency, friend-gated and in-app items, passing every outcome
 * through one result slot that Update delivers on a later frame. For non-IAP items, Buy decides
 * the result at once. For IAP items, it stores the callback, starts the platform purchase
 * (refreshing product data first when it is older than ten minutes) and arms an eight-second
 * time-out. The IAP callbacks reach PurchaseResult, PurchaseSuccessful and the restore handlers. A
 * buy and a restore cannot run together, and an item whose purchase timed out is kept as pending,
 * so a late platform success still applies it.
 */
using FacebookGraph;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoreManager : Manager<StoreManager> {
    /// <summary>
    /// Raised with true when an IAP purchase starts, and with false in Update whenever any result
    /// is delivered, including non-IAP ones.
    /// </summary>
    public event Action<bool> IapProcessing;
    public event Action<StoreItemData> BoughtItem;

    public event Action<int> SpentSoftCurrency;

    /// <summary>
    /// Seconds an IAP purchase may wait for its result before it is reported as pending; re-armed
    /// in full after the app resumes.
    /// </summary>
    private const float TIMEOUT = 8.0f;

    public delegate void BuyResultCallback(BuyResult result, StoreItemData itemData);

    [SerializeField]
    private StoreData _storeData;

    [SerializeField]
    private string _androidPublicKey = null;

    /// <summary>
    /// Set by ScheduleResultCallback; Update delivers the stored result on the next frame that sees
    /// it.
    /// </summary>
    private bool _resultCallPending;
    /// <summary>
    /// Non-null while a buy is in flight; it acts as the lock that makes Buy and RestorePurchases
    /// refuse, and makes SetResultCallback throw.
    /// </summary>
    private BuyResultCallback _currentResultCallback;
    private BuyResult _currentResult;
    private StoreItemData _currentItemData;
    /// <summary>
    /// True only for results whose item effects Update must apply (non-IAP successes and
    /// SimulatePurchase); IAP successes arrive with false because PurchaseSuccessful applies them.
    /// </summary>
    private bool _applyItemData;
    /// <summary>
    /// Update decrements this to zero while applying, and its do-while applies at least one unit
    /// even when this is zero or negative.
    /// </summary>
    private int _quantity; // amount of item for consumibles

    bool _restoringPurchases;
    /// <summary>
    /// Negative infinity makes RestoringPurchases report false before any restore, since Time.time
    /// minus it is positive infinity, which is not below 10.
    /// </summary>
    float _restoringPurchasesStartTime = float.NegativeInfinity;
    Action<bool> _restoreResultCallback;
    /// <summary>
    /// Items whose purchase timed out. A later success or a product-list refresh can still complete
    /// them; a success, cancel or failure removes them.
    /// </summary>
    List<StoreItemData> _pendingPurchase;

    /// <summary>
    /// Raised from PurchaseSuccessful when a pending item finally succeeds, just before it leaves
    /// the pending list.
    /// </summary>
    public Action<StoreItemData> EventPendingItemBought;

    /// <summary>
    /// ProductListRequestReceived fills only the identifier, title, description and price; it sets
    /// the currency symbol, currency code and formatted price to empty strings.
    /// </summary>
    public class ProductInfo {
        public ProductInfo(string identifier, string title, string description, string price, string currencySymbol, string currencyCode, string formattedPrice) {
            ProductIdentifier = identifier;
            Title = title;
            Description = description;
            Price = price;
            CurrencySymbol = currencySymbol;
            CurrencyCode = currencyCode;
            FormattedPrice = formattedPrice;
        }

        public string ProductIdentifier {
            get;
            private set;
        }

        public string Title {
            get;
            private set;
        }

        public string Description {
            get;
            private set;
        }

        public string Price {
            get;
            private set;
        }

        public string CurrencySymbol {
            get;
            private set;
        }

        public string CurrencyCode {
            get;
            private set;
        }

        public string FormattedPrice {
            get;
            private set;
        }
    }

    public enum BuyResult
    {
        Unknown,
        Succeeded,
        FailedCostSoftCurrency,
        FailedFriendsNeeded,        
        FailedAlreadyOwned,
        FailedIAPDisabled,          // IAP is not available because of configuration
        FailedIAPError,             // IAP error, eg.: credit card
        FailedIAPErrorProductInfo,  // IAP error, eg.: cant retrieve product information
        FailedIAPCancelled,
        FailedIAPPending
    }

    public StoreData StoreData {
        get {
            return _storeData;
        }
    }

    /// <summary>
    /// Text of the latest IAP failure; Awake sets a placeholder before any failure occurs.
    /// </summary>
    public string LastIapError {
        get;
        private set;
    }
    
    // Buys something
    // If it is an IAP, this request is queued
    // If it is not an IAP item, callback is scheduled, taking into account if there is enough currency and other parameters
    public bool Buy(StoreItemData itemData, BuyResultCallback resultCallback, int quantity = 1) 
    {
        // Returns false only when nothing is started: no app instance, a buy already in flight, or
        // a restore running. Every other path returns true and reports through the callback.
        if (Singleton<RunnerApp>.Instance == null) {
            return false;
        }
        
        if (_currentResultCallback != null)
        {
            return false;
        }

        if (_restoringPurchases)
        {
            return false;
        }

        var _playerProfile = Singleton<RunnerApp>.Instance.PlayerProfile;
        _quantity = quantity;
        // Non-IAP path: the result is scheduled immediately and delivered by the next Update, and
        // friend-gated items skip the currency check entirely.
        if (!itemData.IsIap)
        {
            if (itemData.NeedFriends)
            {
                var friendsNeeded = itemData.GetFriendsNeeded(_playerProfile);
                // Succeeds only when the signed-in player's friend count reaches the number needed
                // (3 friends meet a need of 3); any null link in the chain counts as failure.
                if (Singleton<RunnerSocialManager>.Instance != null &&
                    Singleton<RunnerSocialManager>.Instance.IsAuthenticated() &&
                    Singleton<RunnerSocialManager>.Instance.PlayerProfile != null &&
                    Singleton<RunnerSocialManager>.Instance.PlayerProfile.Friends != null &&
                    Singleton<RunnerSocialManager>.Instance.PlayerProfile.Friends.Count >= friendsNeeded)
                {
                    ScheduleResultCallback(resultCallback, itemData, BuyResult.Succeeded, true);
                    return true;
                }

                ScheduleResultCallback(resultCallback, itemData, BuyResult.FailedFriendsNeeded);
                return true;
            }            

            var softCurrencyCost = itemData.GetSoftCurrencyCost(_playerProfile);
            // The check covers the whole quantity: at cost 50 and quantity 3 it needs 150, so 149
            // fails. Update deducts the cost one unit at a time.
            if (_playerProfile.SoftCurrency < softCurrencyCost * quantity)
            {
                if (Singleton<NinjaAnalyticsManager>.Instance != null)
                {
                    Singleton<NinjaAnalyticsManager>.Instance.PurchasedFail(BuyResult.FailedCostSoftCurrency, "no enough coins");
                }
                ScheduleResultCallback(resultCallback, itemData, BuyResult.FailedCostSoftCurrency);
                return true;
            }


            // Passing true makes Update apply the item and deduct the currency.
            ScheduleResultCallback(resultCallback, itemData, BuyResult.Succeeded, true);
            return true;
        }

        // IAP path: a non-consumable the profile already owns is rejected before the platform is
        // asked.
        var nonConsumable = itemData as INonConsumableStoreItem;
        if (nonConsumable != null && nonConsumable.Owned(_playerProfile))
        {
            if (Singleton<NinjaAnalyticsManager>.Instance != null) {
                    Singleton<NinjaAnalyticsManager>.Instance.PurchasedFail(BuyResult.FailedAlreadyOwned, "already owned");
                }
            ScheduleResultCallback(resultCallback, itemData, BuyResult.FailedAlreadyOwned);
            return true;
        }

        if (!CanMakePayments)
        {
            if (Singleton<NinjaAnalyticsManager>.Instance != null) {
                Singleton<NinjaAnalyticsManager>.Instance.PurchasedFail(BuyResult.FailedIAPDisabled, "iap disabled");
            }
            ScheduleResultCallback(resultCallback, itemData, BuyResult.FailedIAPDisabled);
            return true;
        }
        if (IapProcessing != null) {
            IapProcessing(true);
        }

        // From here the slot is held until a result is delivered, so later Buy calls return false.
        SetResultCallback(resultCallback, itemData);

        // After a refresh, ProductListRequestReceived starts the purchase once the current item's
        // info arrives. If the request fails, ProductInfoRequestExpire reports
        // FailedIAPErrorProductInfo instead.
        if (IsProductInfoExpired()) {
            RequestProductsData();
        } else {
            IAPPurchase(itemData, quantity);
        }

        // Armed on both branches; Update cancels it when any result is delivered.
        Invoke("TimeOut", TIMEOUT);
        return true;
    }

    /// <summary>
    /// Reports the current item as bought to analytics and schedules an applied success without the
    /// platform purchase.
    /// </summary>
    void SimulatePurchase() {
        if (Singleton<NinjaAnalyticsManager>.Instance != null) {
            Singleton<NinjaAnalyticsManager>.Instance.ItemPurchased(_currentItemData);
        }
        if (_currentResultCallback != null) {
            ScheduleResultCallback(BuyResult.Succeeded, true);
        }
    }

    void IAPPurchase(StoreItemData itemData, int quantity) {
        // Non-consumable and equipable items use the non-consumable store call; every other item
        // is bought as a consumable.
        if (itemData is INonConsumableStoreItem || itemData is IEquipableStoreItem)
        {
            IAP.purchaseNonconsumableProduct(itemData.IapIdentification, PurchaseResult, quantity);
        }
        else
        {
            IAP.purchaseConsumableProduct(itemData.IapIdentification, PurchaseResult, quantity);
        }
    }

    /// <summary>
    /// Moves the waiting item to the pending list and reports FailedIAPPending, which frees the
    /// slot. A later PurchaseSuccessful still applies the item and raises EventPendingItemBought.
    /// </summary>
    void TimeOut() {
        if (_currentItemData != null && _currentResultCallback != null) {
            _pendingPurchase.Add(_currentItemData);
            ScheduleResultCallback(BuyResult.FailedIAPPending);
        }
    }
    
    // Returns if the platform enables payments
    public bool CanMakePayments {
        get {
            return IAP.canMakePayments();
        } 
    }

    public bool RestorePurchases(Action<bool> resultCallback) {
        // Refuses while a restore or a buy is in progress; the outcome arrives later through
        // RestoreTransactionResult.
        if (_restoringPurchases || _currentResultCallback != null || _restoreResultCallback != null) {
            return false;
        }

        _restoringPurchasesStartTime = Time.time;
        _restoringPurchases = true;
        _restoreResultCallback = resultCallback;
        // Only IAP identifiers are passed, since GetAllProductIdentifiers yields nothing else.
        IAP.restoreCompletedTransactions(GetAllProductIdentifiers().ToArray());
        return true;
    }

    public bool RestoringPurchases() {
        // Stays true for 10 seconds after a restore starts even if it has already finished:
        // started at 100 s and done at 102 s, it still reports true until 110 s.
        return _restoringPurchases || (Time.time - _restoringPurchasesStartTime < 10.0f);
    }

    public ProductInfo GetProductInfo(StoreItemData itemData) {
        ProductInfo value;
        // Null until the item's info has arrived, and for items the platform did not return.
        if (_productInfos.TryGetValue(itemData, out value)) {
            return value;
        }
        return null;
    }
    
    List<StoreItemData> _storeDataItems;
    /// <summary>
    /// Left at its default until the first successful product list, so IsProductInfoExpired reports
    /// true until then.
    /// </summary>
    DateTime _lastProductDataRequest;
    Dictionary<StoreItemData, ProductInfo> _productInfos; 

    protected override void Awake() {
        base.Awake();
        LastIapError = "no error text";
        _pendingPurchase = new List<StoreItemData>();
        // IAP is initialised and its restore and success events are hooked here. Product data is
        // requested in Start, after the store items are gathered.
        IAP.init(_androidPublicKey);
        
        IAP.EventPurchaseRestorationResult += RestoreTransactionResult;
        IAP.EventPurchaseSuccessAction += PurchaseSuccessful;
    }

    /// <summary>
    /// Both outcomes clear the restoring flag and drop the restore callback after calling it once.
    /// </summary>
    void RestoreTransactionResult(bool success) {
        if (success) {
            RestoreTransactionsFinished();
        } else {
            RestoreTransactionsFailed("unknow error");

        }
    }

    void RestoreTransactionsFinished() {
        _restoringPurchases = false;
        if (_restoreResultCallback != null)
        {
            _restoreResultCallback(true);
        }
        _restoreResultCallback = null;
    }

    void RestoreTransactionsFailed(string error)
    {
        LastIapError = error;
        _restoringPurchases = false;

        if (_restoreResultCallback != null)
        {
            _restoreResultCallback(false);
        }
        _restoreResultCallback = null;
    }
    
    void ProductListRequestResult(List<IAPProduct> products) {
        // A null or empty list counts as a failure, which also fails a buy waiting on product
        // info.
        if (products == null || products.Count == 0) {
            ProductListRequestFailed("no products found");
        } else {
            ProductListRequestReceived(products);
        }
    }

    void ProductListRequestFailed(string error) {
        LastIapError = error;
        ProductInfoRequestExpire();
    }
    
    void ProductListRequestReceived(List<IAPProduct> products) {
        // Stamped only on success, so a failed request leaves the data expired and the next Buy
        // refreshes again.
        _lastProductDataRequest = DateTime.Now;

        foreach (var product in products) {
            // Products that match no store item are ignored.
            var itemData = _storeDataItems.Find(i => i.IapIdentification == product.productId);
            if (itemData != null) {
                var productInfo = new ProductInfo(product.productId, product.title, product.description, product.price, string.Empty, string.Empty, string.Empty);

                // Only the first info for an item after a refresh starts a purchase, and only for
                // the current item (with the requested quantity) or a pending one (quantity 1).
                if (!_productInfos.ContainsKey(itemData)) {
                    if (_currentItemData == itemData || _pendingPurchase.Contains(itemData)) {
                        IAPPurchase(itemData, _currentItemData == itemData ? _quantity : 1);
                    }
                }
                _productInfos[itemData] = productInfo;
            }
        }
    }

    /// <summary>
    /// Completion handler given to each purchase call. A success only schedules an unapplied
    /// result, because item effects come through PurchaseSuccessful.
    /// </summary>
    void PurchaseResult(bool success, bool canceled, string productId, int quantity) {
        if (success) {
            if (_currentResultCallback != null) {
                ScheduleResultCallback(BuyResult.Succeeded, false);
            }
        }
        else if (canceled) {
            // On cancel or failure the item leaves the pending list, so a later success for it no
            // longer raises EventPendingItemBought.
            var itemData = _storeDataItems.Find(i => i.IapIdentification == productId);
            if (_pendingPurchase.Contains(itemData)) {
                _pendingPurchase.Remove(itemData);
            }

            PurchaseCancelled("purchase canceled");
        }
        else {
            var itemData = _storeDataItems.Find(i => i.IapIdentification == productId);
            if (_pendingPurchase.Contains(itemData)) {
                _pendingPurchase.Remove(itemData);
            }
            PurchaseFailed("unknow error");
        }
    }

    void PurchaseSuccessful(string productIdentifier, int quantity) {

        var itemData = _storeDataItems.Find(i => i.IapIdentification == productIdentifier);
        if (itemData == null) {
            return;
        }

        // The do-while applies at least once: quantity 3 applies three times, and quantity 0 or
        // less still applies one unit.
        do {
            itemData.Apply(Singleton<RunnerApp>.Instance.PlayerProfile);
        } while (--quantity > 0);
        Singleton<RunnerApp>.Instance.SaveGame();


        if (_pendingPurchase.Contains(itemData)) {
            if (EventPendingItemBought != null) {
                EventPendingItemBought(itemData);
            }
            _pendingPurchase.Remove(itemData);
        }

        if (itemData.IsIap) {
            Singleton<RunnerApp>.Instance.IAPItemPurchased();
        }
    }
    
    /// <summary>
    /// Analytics is told even when no buy is waiting; only a waiting buy receives a result.
    /// </summary>
    void PurchaseCancelled(string error) {
        LastIapError = error;
        if (Singleton<NinjaAnalyticsManager>.Instance != null) {
            Singleton<NinjaAnalyticsManager>.Instance.PurchaseCancel();
        }
        if (_currentResultCallback == null) {
            return;
        }

        ScheduleResultCallback(BuyResult.FailedIAPCancelled);
    }
    
    void PurchaseFailed(string error) {
        LastIapError = error;
        if (Singleton<NinjaAnalyticsManager>.Instance != null) {
            Singleton<NinjaAnalyticsManager>.Instance.PurchasedFail(BuyResult.FailedIAPError, LastIapError);
        }
        if (_currentResultCallback == null) {
            return;
        }

        ScheduleResultCallback(BuyResult.FailedIAPError);
    }

    void Start() {
        // Items must be gathered before the product request, because every IAP handler searches
        // this list.
        _storeDataItems = GetAllStoreItems();
        RequestProductsData();
    }
    
    void RequestProductsData() {
        if (_productInfos == null) {
            _productInfos = new Dictionary<StoreItemData, ProductInfo>();
        }
        // Clearing makes every item's info count as new again, which is what lets the received
        // list start waiting purchases.
        _productInfos.Clear();
        IAP.requestProductData(GetAllProductIdentifiers().ToArray(), ProductListRequestResult);
    }

    void OnApplicationPause(bool paused) {
        if (paused) {
            // The time-out is cancelled while paused; on resume a waiting buy gets a fresh full
            // time-out and stale product data is refreshed.
            CancelInvoke("TimeOut");
        } else {
            // A purchase still waiting for its result gets its time-out again.
            if (IsProcessing()) {
                Invoke("TimeOut", TIMEOUT);
            }
            if (IsProductInfoExpired()) {
                RequestProductsData();
            }
        }
    }

    bool IsProductInfoExpired() {
        // Product data counts as stale once 10 minutes have passed since the last successful list.
        return (DateTime.Now - _lastProductDataRequest) > TimeSpan.FromMinutes(10.0);
    }

    public bool IsProcessing() {
        return _currentResultCallback != null;
    }
    
    void ProductInfoRequestExpire() {
        // Fails only a buy that is actually waiting; background refresh failures only record the
        // error.
        if (_currentItemData != null && _currentResultCallback != null) {
            if (Singleton<NinjaAnalyticsManager>.Instance != null) {
                    Singleton<NinjaAnalyticsManager>.Instance.PurchasedFail(BuyResult.FailedIAPErrorProductInfo, "request info timeout");
            }
            ScheduleResultCallback(BuyResult.FailedIAPErrorProductInfo);
        }
    }

    void Update() {
        if (_resultCallPending) {
            if (IapProcessing != null) {
                IapProcessing(false);
            }

            // Only results marked for application are applied here; IAP successes arrive unmarked
            // because PurchaseSuccessful has already applied them.
            if (_currentResult == BuyResult.Succeeded && _applyItemData) {
                var playerProfile = Singleton<RunnerApp>.Instance.PlayerProfile;
                do {
                    // Cost is read per unit before that unit's Apply. With quantity 2 and cost 50,
                    // two deductions of 50 occur and SpentSoftCurrency is raised twice. Currency
                    // is deducted only for non-IAP items whose Apply returns true.
                    var cost = _currentItemData.GetSoftCurrencyCost(playerProfile);
                    var deductCurrency = _currentItemData.Apply(playerProfile);
                    if (!_currentItemData.IsIap && deductCurrency) {
                        playerProfile.SoftCurrency -= cost;
                        if (SpentSoftCurrency != null) {
                            SpentSoftCurrency(cost);
                        }
                    }
                } while (--_quantity > 0);
                Singleton<RunnerApp>.Instance.SaveGame();
            }

            // Cancelled before the callback runs, so a time-out cannot report the same buy again.
            CancelInvoke("TimeOut");
            // The callback runs before the slot is cleared, so a Buy made from inside it returns
            // false.
            _currentResultCallback(_currentResult, _currentItemData);
            if (_currentResult == BuyResult.Succeeded && BoughtItem != null) {
                BoughtItem(_currentItemData);
            }

            _resultCallPending = false;
            _currentResultCallback = null;
            _currentResult = BuyResult.Unknown;
            _currentItemData = null;
            _applyItemData = false;
        }
    }

    /// <summary>
    /// Lazily yields the identifiers of IAP items only, in category order.
    /// </summary>
    IEnumerable<string> GetAllProductIdentifiers() {
        foreach (var category in _storeData.Categories) {
            foreach (var itemData in category.Items) {
                if (itemData.IsIap) {
                    yield return itemData.IapIdentification;
                }
            }
        }
    }

    /// <summary>
    /// Includes every item, IAP or not, so lookups by identifier see the whole catalogue.
    /// </summary>
    List<StoreItemData> GetAllStoreItems() {
        var result = new List<StoreItemData>();
        foreach (var category in _storeData.Categories) {
            foreach (var itemData in category.Items) {
                result.Add(itemData);
            }
        }

        return result;
    }

    void SetResultCallback(BuyResultCallback resultCallback, StoreItemData itemData) {
        // Buy checks the slot before reaching here, so its own paths never throw; only a direct
        // call while a buy is held does.
        if (_currentResultCallback != null) {
            throw new UnityException("Pending buy operation");
        } else {
            _currentResultCallback = resultCallback;
            _currentItemData = itemData;
        }
    }

    void ScheduleResultCallback(BuyResultCallback resultCallback, StoreItemData itemData, BuyResult result, bool apply = false) {
        SetResultCallback(resultCallback, itemData);
        ScheduleResultCallback(result, apply);
    }

    /// <summary>
    /// Only records the result; Update delivers it, and a second call before then overwrites the
    /// first.
    /// </summary>
    void ScheduleResultCallback(BuyResult result, bool apply = false) {
        _resultCallPending = true;
        _currentResult = result;
        _applyItemData = apply;
    }
}

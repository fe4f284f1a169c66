/*
 * Bridges an SK-prefixed payment API (SKPaymentQueue, SKPayment, SKProductsRequest) onto
 * DLCManager offers and asset balances. PurchaseCenter is a lazily created singleton. It
 * subscribes to DLCManager events, maps product names to offer ids and asset ids, and keeps a
 * dictionary of locally recorded quantities saved under the user defaults key __PurchaseCenter__.
 * A products request is held until offer data arrives, then answered once with an SKProduct for
 * each offer found. A purchase stores its callbacks and a snapshot of the product's quantity, then
 * launches the DLC purchase; later DLCManager events decide success or cancellation by comparing
 * quantities, and callbacks are posted through XnaTaskQueue.RunOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DLCFramework;
using Microsoft.Xna.Framework.GamerServices;

public class SKPaymentQueue : NSObject {
    /// <summary>
    /// False whenever XBoxLIVE is disabled or needs an update; purchaseProduct and
    /// priceStringForProduct both check this first.
    /// </summary>
    public static bool canMakePayments() {
        if (!XBoxLIVE.IsEnabled || XBoxLIVE.IsUpdateNeeded) {
            return false;
        }
        
        return true;
    }

    private static SKPaymentQueue instance = new SKPaymentQueue();
    internal static SKPaymentQueue defaultQueue()
    {
        return instance;
    }

    /// <summary>
    /// Runs the purchase through PurchaseCenter and reports the outcome to the TransactionManager
    /// delegate, if one is set when the callback runs. An error code of 2 is reported as cancelled
    /// with the text SKErrorPaymentCancelled. Any other code uses PurchaseCenter.LastPurchaseError,
    /// or SKErrorUnknown when that is null.
    /// </summary>
    internal void addPayment(SKPayment payment)
    {
        PurchaseCenter.sharedPurchaseCenter().purchaseProduct(payment.productIdentifier, () =>
        {
            if (TransactionManager.sharedTransactionManager().Delegate != null)
            {
                TransactionManager.sharedTransactionManager().Delegate.transactionComplete(payment.productIdentifier);
            }
        }, (errorCode) =>
        {
            if (TransactionManager.sharedTransactionManager().Delegate != null)
            {
                bool cancelled = (errorCode == 2);
                string error = cancelled ? "SKErrorPaymentCancelled" : (PurchaseCenter.LastPurchaseError != null) ? PurchaseCenter.LastPurchaseError : "SKErrorUnknown";
                
                if (TransactionManager.sharedTransactionManager().Delegate != null)
                {
                    TransactionManager.sharedTransactionManager().Delegate.transactionFailed(payment.productIdentifier, error, cancelled);
                }
            }
        });
    }
}

public class SKPayment
{
    public string productIdentifier;

    internal static SKPayment paymentWithProductIdentifier(String productID)
    {
        var result = new SKPayment().init();
        result.productIdentifier = productID;
        return result;
    }
}

public class SKRequest : NSObject
{
}

public class SKProductsRequest : SKRequest
{
    public NSSet Identifiers;

    /// <summary>
    /// Makes this the pending request. If offer data has already arrived, the delegate is answered
    /// before start() returns; otherwise handleOffersChanged answers it. The response lists every
    /// product built from offers, whatever Identifiers holds.
    /// </summary>
    internal void start()
    {
        PurchaseCenter.startProductsRequest(this);
    }
    public SKProductsRequestDelegate Delegate
    {
        get;
        set;
    }

    internal SKProductsRequest initWithProductIdentifiers(NSSet nSSet)
    {
        Identifiers = nSSet;
        return this;
    }
}

public class SKProductsResponse
{
    public NSArray Products;
    /// <summary>
    /// Starts empty and notifyProductsRequest never adds to it, so every response reports no
    /// invalid identifiers.
    /// </summary>
    public NSArray InvalidProductIdentifiers = new NSArray();
}

public class PurchaseCenter : NSObject {
    private static PurchaseCenter instance = null;
    /// <summary>
    /// Product name to DLC asset id; every coin pack maps to asset 1, so they all read the same
    /// asset balance.
    /// </summary>
    private static Dictionary<string, int> assetIds = new Dictionary<string, int>();
    private static Dictionary<string, bool> isDurable = new Dictionary<string, bool>();
    /// <summary>
    /// Product name to DLC offer id, filled in the constructor and refreshed by FindAndAddOffer.
    /// </summary>
    private static Dictionary<string, Guid> offerIds = new Dictionary<string, Guid>();
    /// <summary>
    /// Locally recorded quantity per product name, stored as boxed ints. Loaded from user defaults
    /// in sharedPurchaseCenter and written back after every change in addPurchase.
    /// </summary>
    private static Dictionary<string, object> purchasedProducts;

    /// <summary>
    /// Product list rebuilt by handleOffersChanged and copied into each products response.
    /// </summary>
    private static NSMutableArray skProducts = NSMutableArray.array();
    private static bool haveProductData = false;
    private static SKProductsRequest skProductsRequest;

    /// <summary>
    /// Text of the most recent purchase failure; set by notifyError and purchaseProduct and read by
    /// SKPaymentQueue.addPayment.
    /// </summary>
    public static string LastPurchaseError = "";

    public bool CanMakePurchases {
        get {
            return SKPaymentQueue.canMakePayments();
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static PurchaseCenter sharedPurchaseCenter() {
        // The constructor runs first and subscribes to DLCManager events; then the saved
        // quantities are loaded. A missing entry starts an empty dictionary, so later ContainsKey
        // calls never meet null.
        if (PurchaseCenter.instance == null) {
            PurchaseCenter.instance = new PurchaseCenter();
            PurchaseCenter.purchasedProducts = NSUserDefaults.standardUserDefaults().objectForKey<Dictionary<string, object>>("__PurchaseCenter__");

            if (PurchaseCenter.purchasedProducts == null) {
                PurchaseCenter.purchasedProducts = new Dictionary<string, object>();
            }
        }

        return PurchaseCenter.instance;
    }

    public static void Initialize() {
        sharedPurchaseCenter();
    }
    
    public PurchaseCenter() {
        // All five handlers are attached to DLCManager.Instance, and nothing in this class
        // detaches them.
        DLCManager.Instance.AssetBalancesChanged += handlePurchasesChanged;
        DLCManager.Instance.PurchaseHistoryChanged += handlePurchasesChanged;
        DLCManager.Instance.PurchaseCancelled += handlePurchaseCancelled;
        DLCManager.Instance.LastErrorChanged += handlePurchaseError;
        DLCManager.Instance.OffersChanged += handleOffersChanged;

        // Consumables
        PurchaseCenter.assetIds["coinpack0001"] = 1;
        PurchaseCenter.assetIds["coinpack002"] = 1;
        PurchaseCenter.assetIds["coinpack003"] = 1;
        PurchaseCenter.assetIds["coinpack004"] = 1;
        PurchaseCenter.assetIds["coinpack005"] = 1;
        PurchaseCenter.assetIds["actual_coins"] = 1;

        PurchaseCenter.offerIds["coinpack0001"] = new Guid("c2873600-0000-4000-8000-0000394e138e");
        PurchaseCenter.offerIds["coinpack002"] = new Guid("ef2c1a00-0000-4000-8000-0000394e138e");
        PurchaseCenter.offerIds["coinpack003"] = new Guid("a70bf800-0000-4000-8000-0000394e138e");
        PurchaseCenter.offerIds["coinpack004"] = new Guid("4d4f7c00-0000-4000-8000-0000394e138e");
        PurchaseCenter.offerIds["coinpack005"] = new Guid("dd44d400-0000-4000-8000-0000394e138e");

        // Registers per-offer amounts in DLCManager.ConsumableAmountsForTesting, keyed by the same
        // offer ids set above.
        DLCManager.ConsumableAmountsForTesting[PurchaseCenter.offerIds["coinpack0001"]] = 50000;
        DLCManager.ConsumableAmountsForTesting[PurchaseCenter.offerIds["coinpack002"]] = 80000;
        DLCManager.ConsumableAmountsForTesting[PurchaseCenter.offerIds["coinpack003"]] = 150000;
        DLCManager.ConsumableAmountsForTesting[PurchaseCenter.offerIds["coinpack004"]] = 375000;
        DLCManager.ConsumableAmountsForTesting[PurchaseCenter.offerIds["coinpack005"]] = 1000000;
    }

    internal static void startProductsRequest(SKProductsRequest request)
    {
        PurchaseCenter.skProductsRequest = request;
        if (PurchaseCenter.haveProductData)
        {
            notifyProductsRequest();
        }
    }

    internal static void notifyProductsRequest()
    {
        // Does nothing until both offer data and a pending request exist, so whichever of
        // startProductsRequest or handleOffersChanged comes second triggers the answer.
        if (!PurchaseCenter.haveProductData || PurchaseCenter.skProductsRequest == null)
        {
            return;
        }

        SKProductsResponse response = new SKProductsResponse();
        response.Products = NSArray.arrayWithArray(PurchaseCenter.skProducts);
        PurchaseCenter.skProductsRequest.Delegate.productsRequest(PurchaseCenter.skProductsRequest, response);

        // Clearing the pending request means each request is answered once, and later offer
        // updates only rebuild skProducts. A second startProductsRequest made before data arrives
        // replaces the first, which is then never answered.
        PurchaseCenter.skProductsRequest = null;
    }   
    
    void FindAndAddOffer(string productName, Guid offerId)
    {
        // Linear scan of the current offers; an offer id with no matching offer adds no product,
        // so the response simply omits that pack.
        foreach (var offer in DLCManager.Instance.Offers)
        {
            if (offer.OfferId == offerId)
            {
                PurchaseCenter.offerIds[productName] = offer.OfferId;
                var product = new SKProduct();
                product.id = productName;
                product.DisplayPrice = offer.DisplayPrice;
                PurchaseCenter.skProducts.addObject(product);
                break;
            }
        }
    }

    public void handleOffersChanged()
    {
        // Ignores updates until DLCManager reports valid offer data, leaving the previous product
        // list in place.
        if (!DLCManager.Instance.HaveValidOfferData)
        {
            return;
        }

        // Cleared and rebuilt in a fixed order so products do not pile up across repeated offer
        // updates.
        PurchaseCenter.skProducts.removeAllObjects();

        FindAndAddOffer("coinpack0001", new Guid("c2873600-0000-4000-8000-0000394e138e"));
        FindAndAddOffer("coinpack002", new Guid("ef2c1a00-0000-4000-8000-0000394e138e"));
        FindAndAddOffer("coinpack003", new Guid("a70bf800-0000-4000-8000-0000394e138e"));
        FindAndAddOffer("coinpack004", new Guid("4d4f7c00-0000-4000-8000-0000394e138e"));
        FindAndAddOffer("coinpack005", new Guid("dd44d400-0000-4000-8000-0000394e138e"));

        PurchaseCenter.haveProductData = true;
        notifyProductsRequest();
    }

    public int productQuantity(string name) {
        // For consumables, the DLC asset balance is added to the locally recorded count; for
        // example, an asset balance of 3 and a stored 2 gives 5. A name in neither map that is
        // marked durable and has an offer id reads 1 once that offer is purchased and 0 otherwise.
        // Anything else reads 0.
        if (PurchaseCenter.assetIds.ContainsKey(name) || PurchaseCenter.purchasedProducts.ContainsKey(name)) {
            int value = 0;

            if (PurchaseCenter.assetIds.ContainsKey(name)) {
                var assetId = PurchaseCenter.assetIds[name];
                var assets = DLCManager.Instance.GetAssetBalences();
                if (assets != null && assets.ContainsKey(assetId)) {
                    value += assets[assetId];
                }
            }

            if (PurchaseCenter.purchasedProducts.ContainsKey(name)) {
                value += (int)PurchaseCenter.purchasedProducts[name];
            }
    
            return value;
        } else if (PurchaseCenter.isDurable.ContainsKey(name) && PurchaseCenter.offerIds.ContainsKey(name)) {
            var offer = DLCManager.Instance.FindOfferForOfferId(PurchaseCenter.offerIds[name]);
            if (offer != null) {
                if (!DLCManager.Instance.HasPurchasedOffer(offer)) {
                    return 0;
                }
                return 1;
            } else {
                return 0;
            }
        } else {
            return 0;
        }
    }

    public void addPurchase(string name, int count) {
        // if we previously purchased other items externally
        if (PurchaseCenter.purchasedProducts.ContainsKey(name)) {
            // The debit is larger than the local record, so the record is zeroed and the rest is
            // carried on to the asset balance. For example, a record of 2 and count -5 leaves
            // count at -3, so the code below tries to consume 3 from the asset.
            if (count < 0 && ((int)PurchaseCenter.purchasedProducts[name] + count) < 0) {
                count += (int)PurchaseCenter.purchasedProducts[name];
                PurchaseCenter.purchasedProducts[name] = 0;
                NSUserDefaults.standardUserDefaults().setObject(PurchaseCenter.purchasedProducts, "__PurchaseCenter__");
                NSUserDefaults.standardUserDefaults().synchronize();
            } else {
                // Credits, and debits the record can cover, stay local and stop here; a record of
                // 5 with count -5 lands here and leaves 0.
                PurchaseCenter.purchasedProducts[name] = (int)PurchaseCenter.purchasedProducts[name] + count;
                NSUserDefaults.standardUserDefaults().setObject(PurchaseCenter.purchasedProducts, "__PurchaseCenter__");
                NSUserDefaults.standardUserDefaults().synchronize();
                return;
            }
        }

        // check our assetIds first
        if (PurchaseCenter.assetIds.ContainsKey(name)) {
            var assetId = PurchaseCenter.assetIds[name];

            // A debit is queued with DLCManager only when the balance covers it in full; otherwise
            // nothing is consumed and nothing is reported.
            if (count < 0) {
                int consumeCount = -count;
                Dictionary<int, int> assetBalances = DLCManager.Instance.GetAssetBalences();
                if (assetBalances != null && assetBalances.ContainsKey(assetId) && assetBalances[assetId] >= consumeCount) {
                    DLCManager.Instance.QueueAssetConsume(new Microsoft.Phone.Marketplace.Asset(assetId, consumeCount));
                }
            } else {
                // Credits for asset-backed products are recorded locally, not added to the asset
                // balance; productQuantity sums both.
                if (!PurchaseCenter.purchasedProducts.ContainsKey(name)) {
                    PurchaseCenter.purchasedProducts[name] = 0;
                }
                PurchaseCenter.purchasedProducts[name] = (int)PurchaseCenter.purchasedProducts[name] + count;
                NSUserDefaults.standardUserDefaults().setObject(PurchaseCenter.purchasedProducts, "__PurchaseCenter__");
                NSUserDefaults.standardUserDefaults().synchronize();
            }
        } else if (PurchaseCenter.isDurable.ContainsKey(name) && PurchaseCenter.offerIds.ContainsKey(name)) {
        } else {
            if (!PurchaseCenter.purchasedProducts.ContainsKey(name)) {
                PurchaseCenter.purchasedProducts[name] = 0;
            }
            PurchaseCenter.purchasedProducts[name] = (int)PurchaseCenter.purchasedProducts[name] + count;
            NSUserDefaults.standardUserDefaults().setObject(PurchaseCenter.purchasedProducts, "__PurchaseCenter__");
            NSUserDefaults.standardUserDefaults().synchronize();
        }
    }

    /// <summary>
    /// Returns null when payments are unavailable, when the product has no offer id, or when
    /// DLCManager has no offer for that id.
    /// </summary>
    public string priceStringForProduct(string product) {
        if (!SKPaymentQueue.canMakePayments()) {
            return null;
        }

        if (PurchaseCenter.offerIds.ContainsKey(product)) {
            var offer = DLCManager.Instance.FindOfferForOfferId(PurchaseCenter.offerIds[product]);
            if (offer == null) {
                return null;
            } else {
                return offer.DisplayPrice;
            }
        }

        return null;
    }

    /// <summary>
    /// State of the single purchase in flight: its callbacks, its product name and its quantity
    /// before purchase. A new purchaseProduct call overwrites all of it.
    /// </summary>
    private Action _successHandler;
    private Action<int> _errorHandler;
    private string _currentlyPurchasingProduct;
    private int _originalQuantity;

    private void notifySuccess()
    {
        if (_successHandler != null)
        {
            // The handler is copied before the fields are cleared, so the queued closure still has
            // it. Clearing both fields means one purchase reports at most one outcome through its
            // handlers.
            Action handler = _successHandler;
            XnaTaskQueue.RunOnMainThread(() =>
            {
                handler();
            });
        }

        _errorHandler = null;
        _successHandler = null;
    }
    
    private void notifyError(SKError errorCode, string description)
    {
        // LastPurchaseError is updated even when no handler is waiting.
        PurchaseCenter.LastPurchaseError = description;
        if (_errorHandler != null)
        {
            Action<int> handler = _errorHandler;
            XnaTaskQueue.RunOnMainThread(() =>
            {
                handler((int)errorCode);
            });
        }

        _errorHandler = null;
        _successHandler = null;
    }

    private void handlePurchasesChanged() {
        if (_currentlyPurchasingProduct == null)
        {
            return;
        }

        // An event that leaves the quantity unchanged is treated as a cancellation. For example,
        // with a snapshot of 3, a current 3 fails and a current 4 succeeds.
        bool purchaseCancelled = (productQuantity(_currentlyPurchasingProduct) == _originalQuantity);
        if (purchaseCancelled)
        {
            notifyError(SKError.SKErrorPaymentCancelled, "SKErrorPaymentCancelled");
        }
        else
        {
            notifySuccess();
        }
    }

    private void handlePurchaseCancelled() {
        notifyError(SKError.SKErrorPaymentCancelled, "SKErrorPaymentCancelled");
    }

    /// <summary>
    /// Uses DLCManager's LastError text when there is one, else SKErrorUnknown; the code passed on
    /// is SKErrorUnknown either way.
    /// </summary>
    private void handlePurchaseError() {
        string error;
        if (DLCManager.Instance != null && DLCManager.Instance.LastError != null)
        {
            error = DLCManager.Instance.LastError.ToString();
        }
        else
        {
            error = "SKErrorUnknown";
        }

        notifyError(SKError.SKErrorUnknown, error);
    }

    public void purchaseProduct(string product, Action successHandler, Action<int> errorHandler = null) {
        // Lite builds, and devices where canMakePayments is false, fail at once with
        // SKErrorPaymentNotAllowed.
        if (Utils.isLite() || !SKPaymentQueue.canMakePayments()) {
            LastPurchaseError = "SKErrorPaymentNotAllowed";

            if (errorHandler != null)
            {
                XnaTaskQueue.RunOnMainThread(() =>
                {
                    errorHandler((int)SKError.SKErrorPaymentNotAllowed);
                });
            }

            return;
        }

        if (PurchaseCenter.offerIds.ContainsKey(product)) {
            var offerId = PurchaseCenter.offerIds[product];

            foreach (var offer in DLCManager.Instance.Offers) {
                if (offer.OfferId == offerId) {
                    // Purchase state is stored before LaunchPurchaseAsync, so DLCManager events
                    // raised during or after the launch find it.
                    _successHandler = successHandler;
                    _errorHandler = errorHandler;
                    _currentlyPurchasingProduct = product;
                    _originalQuantity = productQuantity(_currentlyPurchasingProduct);

                    // A launch that returns false is settled on the spot: any positive quantity
                    // counts as success, and zero as cancelled.
                    if (!DLCManager.Instance.LaunchPurchaseAsync(offer)) {
                        if (productQuantity(_currentlyPurchasingProduct) > 0) {
                            notifySuccess();
                        } else {
                            notifyError(SKError.SKErrorPaymentCancelled, "SKErrorPaymentCancelled");
                        }
                    }

                    return;
                }
            }

            // The current list has no offer object for this id, so the purchase is launched by
            // offer id, with the same state setup and false-return handling.
            _successHandler = successHandler;
            _errorHandler = errorHandler;
            _currentlyPurchasingProduct = product;
            _originalQuantity = productQuantity(_currentlyPurchasingProduct);
            
            if (!DLCManager.Instance.LaunchPurchaseAsync(offerId)) {
                if (productQuantity(_currentlyPurchasingProduct) > 0) {
                    notifySuccess();
                } else {
                    notifyError(SKError.SKErrorPaymentCancelled, "SKErrorPaymentCancelled");
                }
            }
        } else {
            // The message tells apart an unknown product before and after offer data has arrived.
            LastPurchaseError = haveProductData ? "Missing offer!" : "No offers received yet";

            if (errorHandler != null)
            {
                XnaTaskQueue.RunOnMainThread(() =>
                {
                    errorHandler((int)SKError.SKErrorPaymentInvalid);
                });
            }
        }
    }

    /// <summary>
    /// Credits the target before debiting the source. Both go through addPurchase, so the debit
    /// follows its local-then-asset rules; for example, fromRate 2 and toRate 1 adds 1 toProduct
    /// and removes 2 fromProduct.
    /// </summary>
    public void convertProduct(string fromProduct, string toProduct, int fromRate, int toRate) {
        addPurchase(toProduct, toRate);
        addPurchase(fromProduct, -fromRate);
    }

    /// <summary>
    /// Zero is ignored; any other count is removed by passing its negation to addPurchase.
    /// </summary>
    public void consumeProduct(string product, int count) {
        if (count == 0) {
            return;
        }

        addPurchase(product, -count);
    }
}

/*
 * Singleton StoreKit helper: creating the single instance requests product data for five coin pack
 * ids, and the first response without invalid ids is cached and announced with
 * "TransactionManagerProductsLoaded". Lookups by short name go through Utils.createTransactionId
 * and return null while nothing is cached, each such call starting a new request. Purchases queue
 * an SKPayment by identifier. The retain, release and retainCount overrides keep the one instance
 * alive for the whole process.
 */
using System;

public class TransactionManager : NSObject, SKPaymentTransactionObserver, SKProductsRequestDelegate
{
    public TransactionDelegate Delegate
    {
        get
        {
            return @delegate();
        }
        set
        {
            setDelegate(value);
        }
    }

    protected UIAlertView _alertView;
    protected NSArray _products;
    protected TransactionDelegate _delegate; // assign
    /// <summary>
    /// The single instance, set by sharedTransactionManager or allocWithZone.
    /// </summary>
    static TransactionManager sharedTransactionManager_;

    public TransactionDelegate @delegate()
    {
        return _delegate;
    }
    public void setDelegate(TransactionDelegate @delegate)
    {
        _delegate = @delegate;
    }

    public void beginActivity()
    {
        // NOTE: This App just works on IPhone, so there will be no UIActivityprompts.... 
    }

    public void finishActivity()
    {
        // NOTE: This App just works on IPhone, so there will be no UIActivityprompts.... 
    }


    public void requestDataForProducts(NSSet products)
    {
        // This object is the request's delegate; productsRequest receives the answer.
        SKProductsRequest request = (new SKProductsRequest()).initWithProductIdentifiers(products);
        request.Delegate = this;
        request.start();
    }

    public void fetchProducts()
    {
        // Short names go through createTransactionId before being requested.
        NSMutableSet productIds = NSMutableSet.@set();

        productIds.addObject(Utils.createTransactionId("coinpack0001"));
        productIds.addObject(Utils.createTransactionId("coinpack002"));
        productIds.addObject(Utils.createTransactionId("coinpack003"));
        productIds.addObject(Utils.createTransactionId("coinpack004"));
        productIds.addObject(Utils.createTransactionId("coinpack005"));

        requestDataForProducts(productIds);
    }

    public SKProduct getProductWithId(string pId)
    {
        // With no cache yet, this starts a fetch and returns null; callers get null until a
        // response has filled _products.
        if (_products == null)
        {
            fetchProducts();
            return null;
        }

        // Compares full identifiers, so the short name is converted the same way as in
        // fetchProducts.
        var productId = Utils.createTransactionId(pId);        
        foreach (SKProduct product in _products)
        {
            if (NSString.isEqualToString(product.ProductIdentifier, productId))
                return product;
        }
       
        return null;
    }

    public static string getPriceStringForProduct(string productName)
    {
        // Null while products are not loaded or the name is unknown; otherwise the store's display
        // price string.
        SKProduct productInfo = TransactionManager.sharedTransactionManager().getProductWithId(productName);

        if (productInfo == null)
            return null;
        
        string appStorePrice = productInfo.DisplayPrice;

        return appStorePrice;
    }

    public override object init()
    {
    	if ((object)(base.init()) != null)
        {
            // Starting the fetch here means the first sharedTransactionManager call begins loading
            // prices.
            fetchProducts();
        }
    	
    	return this;
    }

    public override void dealloc()
    {
		@global.SAFE_RELEASE_VAR(ref _products);
		
		base.dealloc();
    }

    public void addTransactionPayment(string productId)
    {
        // The identifier is passed as given, without createTransactionId.
        beginActivity();
        SKPayment payment = SKPayment.paymentWithProductIdentifier(productId);
        SKPaymentQueue.defaultQueue().addPayment(payment);
        
    }

    // SKProductsRequestDelegate methods
    public void productsRequest(SKProductsRequest request, SKProductsResponse response)
    {        
        // Only the first successful response is kept; later responses leave the cache unchanged.
        if (this._products != null) //  if already populated, return.
            return;
        
        NSArray invalidProducts = response.InvalidProductIdentifiers;
        // All or nothing: any invalid id leaves _products null and only logs the ids, so later
        // lookups keep fetching.
        if ( invalidProducts.count() == 0 )
        {
            _products = response.Products.retain();
            NSNotificationCenter.defaultCenter().postNotificationName("TransactionManagerProductsLoaded", null);
        } else {
            // bad product ids
            if ((object)invalidProducts != null)
            {
                foreach (string product in invalidProducts)
                {
                    System.Diagnostics.Debug.WriteLine("**** Invalid product identifier found: " + product);
                }
            }
        }
	    request.autorelease();
    }

     public bool canMakePayments()
     {
         return SKPaymentQueue.canMakePayments();
     }

    #region Singleton

    // Singleton instance accesor method
    public static TransactionManager sharedTransactionManager()
    {
        // Double-checked locking creates and initialises the instance once, even with concurrent
        // first calls.
        if (sharedTransactionManager_ == null)
        {
            lock (typeof(TransactionManager))
            {
                if (sharedTransactionManager_ == null)
                {
                    sharedTransactionManager_ = (TransactionManager)(new TransactionManager()).init();
                }
            }
        }
        
        return sharedTransactionManager_;
    }

    new public static object allocWithZone(NSZone zone)
    {
        // Only the first allocation yields the instance; every later call returns null.
        lock (typeof(TransactionManager))
        {
            if (sharedTransactionManager_ == null)
            {
                sharedTransactionManager_ = NSObject.allocWithZone<TransactionManager>(zone);
                return sharedTransactionManager_;  // assignment and return on first allocation
            }
        }
        return null; //on subsequent allocation attempts return nil
    }

    public override object copyWithZone(NSZone zone)
    {
        // Copies return the same singleton.
        return this;
    }

    /// <summary>
    ///  Support the new obC ARC compilation system.
    /// </summary>
    public object retain()
    {
        // Retain, release and autorelease do nothing beyond returning this, and retainCount
        // reports int.MaxValue, so the singleton is never freed.
        return this;
    }

    public override int retainCount()
    {
        // The maximum count signals an object that reference counting does not free.
        return int.MaxValue;
    }

    /// <summary>
    /// Support obC ARC compilation - NOOP implementation
    /// </summary>
    public void release()
    {
    }

    // autorelease
    public object autorelease()
    {
        return this;
    }

    #endregion
}

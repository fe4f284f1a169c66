// StoreKit names the purchase code keeps; payments go through PurchaseCenter.

public interface SKProductsRequestDelegate
{
    void productsRequest(SKProductsRequest request, SKProductsResponse response);
}

public interface SKPaymentTransactionObserver
{
}

/// <summary>
/// StoreKit error codes; PurchaseCenter's error handlers take them as ints (2 is a cancel).
/// </summary>
public enum SKError
{
    SKErrorUnknown = 0,
    SKErrorPaymentCancelled = 2,
    SKErrorPaymentInvalid = 3,
    SKErrorPaymentNotAllowed = 4,
}

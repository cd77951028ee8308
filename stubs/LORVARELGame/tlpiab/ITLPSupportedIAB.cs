// Replacement of the framework's ITLPSupportedIAB: billing the store supports: buying and restoring products,
// telling the store of views of its products.
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.tlpiab {
  public interface ITLPSupportedIAB : IAPStateProvider {
    /// <summary>Some when the player paid for the product; None when the purchase was refused.</summary>
    Future<Option<PurchaseResult>> purchase(IAP iap);

    /// <summary>Asks the store what the player owns and marks it as purchased.</summary>
    void restorePurchases();

    /// <summary>Tells the store that the game is showing its products (the store counts the views).</summary>
    void trackStoreView();
  }
}

// Replacement of the framework's IAPState: what the store says of one product: the purchase, once the player owns it.
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.tlpiab {
  public class IAPState {
    public readonly IAP iap;
    /// <summary>Some while the player owns the product.</summary>
    public readonly IRxVal<Option<PurchaseResult>> isPurchased;

    public IAPState(IAP iap, IRxVal<bool> purchased) {
      this.iap = iap;
      isPurchased = purchased.map(owned => owned ? F.some(new PurchaseResult(iap)) : Option<PurchaseResult>.None);
    }

    /// <summary>The product's price in the store: the one it is listed at.</summary>
    public Future<Price> storePrice => Future.successful(iap.price);

    public IRxVal<bool> isPurchasedBool() => isPurchased.map(purchase => purchase.isSome);

    public override string ToString() => $"{nameof(IAPState)}({iap}, purchased: {isPurchased.value.isSome})";
  }
}

// Replacement of the framework's IAPStateProvider: whether the player owns a product.
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.tlpiab {
  public interface IAPStateProvider {
    IRxVal<bool> isPurchased(IAP iap);
    IAPState getState(IAP iap);
  }
}

// Replacement of the framework's PurchaseResult: a purchase the store completed.
using com.beltelor.LORVARELGame.Purchases;

namespace com.beltelor.LORVARELGame.tlpiab {
  public class PurchaseResult {
    public readonly IAP iap;
    public PurchaseResult(IAP iap) { this.iap = iap; }
    public override string ToString() => $"{nameof(PurchaseResult)}({iap})";
  }
}

// Replacement of the framework's PurchaseResult: a purchase the store completed. Consuming it (a consumable product)
// uses it up, so the product can be bought again.
using System;
using com.beltelor.LORVARELGame.Purchases;

namespace com.beltelor.LORVARELGame.tlpiab {
  public class PurchaseResult {
    public readonly IAP iap;
    readonly Action onConsume;

    public PurchaseResult(IAP iap) : this(iap, () => { }) { }
    public PurchaseResult(IAP iap, Action onConsume) {
      this.iap = iap;
      this.onConsume = onConsume;
    }

    public void consume() => onConsume();
    public override string ToString() => $"{nameof(PurchaseResult)}({iap})";
  }
}

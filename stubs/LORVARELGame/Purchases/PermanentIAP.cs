// Replacement of the framework's PermanentIAP: a product bought once and owned for good.
using System;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable]
  public class PermanentIAP : IAP {
    public PermanentIAP(IAPListing listing, Price price, string uniqueId, Option<SweetPricingGroup> sweetPricing)
      : base(listing, price, uniqueId, sweetPricing) { }
  }
}

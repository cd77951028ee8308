// Replacement of the framework's ConsumableIAP: a product that is used up once bought, and can be bought again.
using System;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable]
  public class ConsumableIAP : IAP {
    public ConsumableIAP(IAPListing listing, Price price, string uniqueId, Option<SweetPricingGroup> sweetPricing)
      : base(listing, price, uniqueId, sweetPricing) { }

    public override Type type => Type.PRODUCT;
  }
}

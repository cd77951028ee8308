// Replacement of the framework's VirtualCurrencyIAP: a pack of the game's coins, used up once bought.
using System;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable]
  public class VirtualCurrencyIAP : ConsumableIAP {
    [SerializeField] int _totalAmount;
    /// <summary>The coins the pack gives.</summary>
    public int totalAmount => _totalAmount;

    public VirtualCurrencyIAP(
      IAPListing listing, Price price, string uniqueId, Option<SweetPricingGroup> sweetPricing, int totalAmount
    ) : base(listing, price, uniqueId, sweetPricing) {
      _totalAmount = totalAmount;
    }
  }
}

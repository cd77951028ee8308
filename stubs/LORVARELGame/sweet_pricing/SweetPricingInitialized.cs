// Replacement of the framework's SweetPricingInitialized: SweetPricing set up for a store, with the products whose
// prices it tries out.
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Purchases;

namespace com.beltelor.LORVARELGame.sweet_pricing {
  public class SweetPricingInitialized {
    public readonly SweetPricingAgent agent;
    public readonly string storeId;
    public readonly IAP.Store store;
    public readonly ImmutableArray<IAP> iaps;

    public SweetPricingInitialized(SweetPricingAgent agent, string storeId, IAP.Store store, ImmutableArray<IAP> iaps) {
      this.agent = agent;
      this.storeId = storeId;
      this.store = store;
      this.iaps = iaps;
    }

    public override string ToString() => $"{nameof(SweetPricingInitialized)}({agent}, {storeId}, {iaps.Length} products)";
  }
}

// Replacement of the framework's SweetPricingInit: what SweetPricing is set up with: the agent and the game's id in
// the service. toInitialized gives it ready for a store: it holds the products that are in SweetPricing groups (None
// when there are none).
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.sweet_pricing {
  public class SweetPricingInit {
    public readonly SweetPricingAgent agent;
    public readonly string storeId;

    public SweetPricingInit(SweetPricingAgent agent, string storeId) {
      this.agent = agent;
      this.storeId = storeId;
    }

    public Option<SweetPricingInitialized> toInitialized(IAP.Store store, ImmutableArray<IAP> iaps) {
      var priced = iaps.Where(iap => iap.sweetPricing.isSome).ToImmutableArray();
      return priced.IsEmpty
        ? Option<SweetPricingInitialized>.None
        : F.some(new SweetPricingInitialized(agent, storeId, store, priced));
    }

    public override string ToString() => $"{nameof(SweetPricingInit)}({agent}, {storeId})";
  }
}

// Replacement of the framework's SweetPricing agent: how the game reaches the SweetPricing service that tries out
// prices of the products in SweetPricing groups. `editor` gives the agent used in the editor, which answers from the
// given products without the service (None when none of them is in a group).
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.sweet_pricing {
  public class SweetPricingAgent {
    public readonly string name;
    public SweetPricingAgent(string name) { this.name = name; }

    public Option<SweetPricingAgent> editor(ImmutableArray<IAP> iaps) =>
      iaps.Any(iap => iap.sweetPricing.isSome)
        ? F.some(new SweetPricingAgent($"{name} (editor)")) : Option<SweetPricingAgent>.None;

    public override string ToString() => $"{nameof(SweetPricingAgent)}({name})";
  }
}

/*
 * Analytics event "not_enough_coins" naming where the shortfall happened and which item it was
 * for; Flurry receives these under "context" and "item".
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Init {
  public class AE_NotEnoughCoins : IAnalyticsEvent, INamedAnalyticsEvent, IFlurryEvent {
    public readonly string context, itemName;
    public string eventName => "not_enough_coins";

    public AE_NotEnoughCoins(string context, string itemName) {
      this.context = context;
      this.itemName = itemName;
    }

    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("context", context)
        .addAnd("item", itemName);
  }
}

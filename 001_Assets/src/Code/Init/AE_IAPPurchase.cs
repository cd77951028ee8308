/*
 * Analytics event "iap_purchase" for an in-app purchase attempt: Flurry receives the product id
 * under "iap_id" and the outcome as "True" or "False" under "success".
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Init {
  public class AE_IAPPurchase : IAnalyticsEvent, INamedAnalyticsEvent, IFlurryEvent {
    public readonly string iapId;
    public readonly bool success;
    public string eventName => "iap_purchase";

    public AE_IAPPurchase(string iapId, bool success) {
      this.iapId = iapId;
      this.success = success;
    }

    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("iap_id", iapId)
        .addAnd("success", success.ToString());
  }
}

/*
 * Analytics event "generic" whose only payload is a Kind value; Flurry receives the enum member's
 * name under "kind", so renaming a member changes what gets reported.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Init {
  public class AE_Generic : IAnalyticsEvent, INamedAnalyticsEvent, IFlurryEvent {
    public enum Kind { XPROMO_LOCATION_INFO_MISSING, SubscriptionAuthorizationStarted, SubscriptionAuthorizationGranted }

    public readonly Kind kind;
    public string eventName => "generic";

    public AE_Generic(Kind kind) {
      this.kind = kind;
    }

    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("kind", kind.ToString());
  }
}

/*
 * Defines two analytics events, a UI button click and a daily reward claim. Each has a fixed event
 * name and builds parameter maps for the analytics backends whose interfaces it implements. The
 * button click feeds Google Analytics, Firebase and Flurry, while the reward claim only feeds
 * Flurry.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Init {
  public class AE_UIButtonClick : IAnalyticsEvent, INamedAnalyticsEvent, IConvertableToGAEvent, IConvertableToGA, IFirebaseEvent, IFlurryEvent {
    public readonly string buttonName;
    public readonly Option<string> context;
    public string eventName => "ui_button_click";

    public AE_UIButtonClick(string buttonName, string context = null) {
      this.buttonName = buttonName;
      // A null context becomes None, so the parameter builders below can leave the key out instead
      // of sending null.
      this.context = F.opt(context);
    }

    public GAEvent toGA() => new GAEvent(eventName, context.getOrNull(), buttonName);

    /// <summary>
    /// Firebase values are length-trimmed through Trim.DO, while the Flurry map below sends the
    /// strings as given; in both maps the context key is added only when a context is present.
    /// </summary>
    public System.Collections.Generic.IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      FirebaseEvent.createEmptyParams()
        .addAnd("button_name", buttonName.firebaseParam(length: FirebaseEvent.Trim.DO))
        .addOptAnd("context", context.map(a => a.firebaseParam(length: FirebaseEvent.Trim.DO)));

    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("button_name", buttonName)
        .addOptAnd("context", context);
  }

  public class AE_ClaimDailyReward : IAnalyticsEvent, INamedAnalyticsEvent, IFlurryEvent {
    public readonly uint dayNumber;
    public string eventName => "claim_daily_reward";

    public AE_ClaimDailyReward(uint dayNumber) {
      this.dayNumber = dayNumber;
    }

    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("day_number", dayNumber.ToString());
  }
}

// Replacement of the framework's LORVARELAnalytics: there are no analytics services, so each reported event is
// turned into what every service would get (Flurry and Firebase parameters, Google Analytics events), recorded in
// `reported` and logged.
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.TLPLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;

namespace com.beltelor.LORVARELGame.Analytics {
  public class LORVARELAnalytics {
    public class Reported {
      public readonly IAnalyticsEvent ev;
      public readonly string eventName;
      public readonly ImmutableDictionary<string, string> flurryParams;
      public readonly ImmutableDictionary<string, OneOf<string, long, double>> firebaseParams;
      public readonly ImmutableList<GAEvent> gaEvents;

      public Reported(IAnalyticsEvent ev) {
        this.ev = ev;
        eventName =
          ev is INamedAnalyticsEvent named ? named.eventName :
          ev is IFirebaseEvent firebase ? firebase.eventName :
          ev.GetType().Name;
        flurryParams = ev is IFlurryEvent flurry
          ? flurry.flurryParams().ToImmutableDictionary() : ImmutableDictionary<string, string>.Empty;
        firebaseParams = ev is IFirebaseEvent fe
          ? fe.firebaseParams().ToImmutableDictionary() : ImmutableDictionary<string, OneOf<string, long, double>>.Empty;
        gaEvents =
          ev is IConvertableToGAEvent one ? ImmutableList.Create(one.toGA()) :
          ev is IConvertableToGAEvents many ? many.toGA().ToImmutableList() :
          ImmutableList<GAEvent>.Empty;
      }

      public override string ToString() =>
        $"{eventName}(flurry: {show(flurryParams)}, firebase: {show(firebaseParams)}, ga: [{string.Join(", ", gaEvents)}])";

      static string show<V>(IEnumerable<KeyValuePair<string, V>> kvs) =>
        "{" + string.Join(", ", kvs.OrderBy(kv => kv.Key).Select(kv => $"{kv.Key}: {kv.Value}")) + "}";
    }

    readonly List<Reported> _reported = new List<Reported>();
    public IReadOnlyList<Reported> reported => _reported;

    public void report(IAnalyticsEvent ev) {
      var r = new Reported(ev);
      _reported.Add(r);
      Log.d.info($"[Analytics] {r}");
    }
  }
}

/*
 * Analytics event "rv_watched_for_world" naming a world; Flurry receives the world name under the
 * single key "world".
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Init {
  public class AE_RVWatchedForWorld : IAnalyticsEvent, INamedAnalyticsEvent, IFlurryEvent {
    public readonly string worldName;
    public string eventName => "rv_watched_for_world";

    public AE_RVWatchedForWorld(string worldName) {
      this.worldName = worldName;
    }

    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("world", worldName);
  }
}

// Replacement of the framework's LORVARELGame: the framework as the game starts it: the analytics the game reports
// to and the framework's config (a future: it is there once the config part has started); and its developer setting
// that logs every ad network callback.
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Utilities;

namespace com.beltelor.LORVARELGame {
  public class LORVARELGame {
    public static readonly PrefVal<bool> adNetworkLogging = PrefVal.player.boolean("LORVARELGame.adNetworkLogging");

    /// <summary>Whether the framework runs in a test build (the game's start says it does not).</summary>
    public readonly bool testBuild;
    public readonly Future<LORVARELConfig> config;
    public readonly LORVARELAnalytics analytics;
    public readonly LORVARELAnalyticsSettings analyticsSettings;
    public readonly Option<ITiming> timing;

    public LORVARELGame(
      bool testBuild, Future<LORVARELConfig> config, LORVARELAnalytics analytics,
      LORVARELAnalyticsSettings analyticsSettings, Option<ITiming> timing
    ) {
      this.testBuild = testBuild;
      this.config = config;
      this.analytics = analytics;
      this.analyticsSettings = analyticsSettings;
      this.timing = timing;
    }
  }
}

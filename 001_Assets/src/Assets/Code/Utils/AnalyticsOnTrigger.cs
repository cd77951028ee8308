using com.beltelor.LORVARELGame.Analytics;

namespace Assets.Code.Utils {
  /// <summary>Where the levels' analytics triggers report to: the game's analytics, set when the game starts.</summary>
  public static class AnalyticsOnTrigger {
    public static LORVARELAnalytics analytics;
  }
}

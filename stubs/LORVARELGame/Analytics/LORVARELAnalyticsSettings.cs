// Replacement of the framework's LORVARELAnalyticsSettings: how the game sets up the framework's analytics. There are
// no analytics services here (LORVARELAnalytics records and logs each event), so there is nothing to set.
namespace com.beltelor.LORVARELGame.Analytics {
  public class LORVARELAnalyticsSettings { }
}

// Replacement of the framework's IAnalyticsEvent: anything that can be reported to analytics.
namespace com.beltelor.LORVARELGame.Analytics {
  public interface IAnalyticsEvent { }
}

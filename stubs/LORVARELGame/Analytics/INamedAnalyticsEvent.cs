// Replacement of the framework's INamedAnalyticsEvent: an analytics event with its name.
namespace com.beltelor.LORVARELGame.Analytics {
  public interface INamedAnalyticsEvent : IAnalyticsEvent {
    string eventName { get; }
  }
}

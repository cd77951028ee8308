// Replacement of the maker's IConvertableToGAEvent: an analytics event sent to Google Analytics as one event.
namespace com.beltelor.GoogleAnalytics {
  public interface IConvertableToGAEvent : IConvertableToGA {
    GAEvent toGA();
  }
}

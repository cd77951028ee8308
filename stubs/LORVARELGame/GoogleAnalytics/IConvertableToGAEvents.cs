// Replacement of the maker's IConvertableToGAEvents: an analytics event sent to Google Analytics as several events.
using System.Collections.Generic;

namespace com.beltelor.GoogleAnalytics {
  public interface IConvertableToGAEvents : IConvertableToGA {
    IEnumerable<GAEvent> toGA();
  }
}

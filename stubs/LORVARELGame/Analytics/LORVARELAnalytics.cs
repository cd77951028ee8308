// Replacement of the framework's analytics (smallest version, for the screen controller): it records the events it
// is sent and logs them.
using System.Collections.Generic;
using com.beltelor.TLPLib.Logger;

namespace com.beltelor.LORVARELGame.Analytics {
  public class LORVARELAnalytics {
    /// <summary>The events reported so far, in order.</summary>
    public readonly List<object> reported = new List<object>();

    public void report(object analyticsEvent) {
      reported.Add(analyticsEvent);
      if (Log.d.isInfo()) Log.d.info($"Analytics: {analyticsEvent}");
    }
  }
}

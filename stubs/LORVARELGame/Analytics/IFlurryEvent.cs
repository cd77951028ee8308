// Replacement of the framework's IFlurryEvent: an event as Flurry takes it, a name and text parameters.
using System.Collections.Generic;

namespace com.beltelor.LORVARELGame.Analytics {
  public interface IFlurryEvent : INamedAnalyticsEvent {
    IDictionary<string, string> flurryParams();
  }
}

// Replacement of the framework's FlurryEvent: building Flurry event parameters.
using System.Collections.Generic;

namespace com.beltelor.LORVARELGame.Analytics {
  public static class FlurryEvent {
    public static IDictionary<string, string> createEmptyParams() => new Dictionary<string, string>();
  }
}

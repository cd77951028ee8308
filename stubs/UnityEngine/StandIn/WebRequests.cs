// The stand-in's record of the web requests the game made (not a Unity API): there is no network, so a WWW is
// kept here, with its address and form, and gets no answer. EngineLoop.reset empties it.
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class WebRequests {
    public static readonly List<WWW> sent = new List<WWW>();

    static WebRequests() {
      EngineLoop.onReset += sent.Clear;
    }
  }
}

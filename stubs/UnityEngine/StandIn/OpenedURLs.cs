// The stand-in's record of the pages the game opened in the browser (not a Unity API): there is no browser, so
// Application.OpenURL adds the address here for the host and the tests to read. EngineLoop.reset empties it.
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class OpenedURLs {
    public static readonly List<string> all = new List<string>();

    static OpenedURLs() {
      EngineLoop.onReset += all.Clear;
    }
  }
}

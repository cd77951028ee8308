// The stand-in's record of the screenshots the game asked for (not a Unity API): nothing is drawn, so
// ScreenCapture.CaptureScreenshot adds the file name here for the host and the tests to read. EngineLoop.reset
// empties it.
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class Screenshots {
    public static readonly List<string> all = new List<string>();

    static Screenshots() {
      EngineLoop.onReset += all.Clear;
    }
  }
}

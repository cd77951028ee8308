// Stand-in for UnityEngine.ScreenCapture: nothing is drawn, so a screenshot is only recorded (StandIn.Screenshots).
using UnityEngine.StandIn;

namespace UnityEngine {
  public static class ScreenCapture {
    public static void CaptureScreenshot(string filename) => Screenshots.all.Add(filename);
  }
}

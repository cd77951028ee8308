// Stand-in for UnityEngine.Screen: the stand-in's window is 1280 x 720 pixels.
namespace UnityEngine {
  public static class Screen {
    public static int width => 1280;
    public static int height => 720;
  }
}

// The stand-in's pointer (not a Unity API): the host or a test presses, moves and releases it at screen positions
// (pixels), which Input reads. A press or release is seen in the frame that follows it.
namespace UnityEngine.StandIn {
  public static class Mouse {
    internal static Vector2 position;
    internal static int downFrame = -1, upFrame = -1;

    public static void press(Vector2 at) {
      position = at;
      downFrame = Time.frameCount + 1;
    }

    public static void moveTo(Vector2 at) => position = at;

    public static void release() => upFrame = Time.frameCount + 1;

    internal static bool held => downFrame >= 0 && downFrame <= Time.frameCount && (upFrame < downFrame || Time.frameCount < upFrame);

    internal static void reset() {
      position = Vector2.zero;
      downFrame = upFrame = -1;
    }
  }
}

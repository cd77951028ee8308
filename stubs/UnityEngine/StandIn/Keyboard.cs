// The stand-in's keyboard (not a Unity API): the host or a test presses keys, which Input reads.
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class Keyboard {
    internal static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();

    /// <summary>The key goes down in the next frame.</summary>
    public static void press(KeyCode key) => downFrame[key] = Time.frameCount + 1;
  }
}

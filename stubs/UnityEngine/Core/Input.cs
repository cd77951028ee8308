// Stand-in for UnityEngine.Input: keys pressed through the stand-in's Keyboard (there is no device) read as down
// during the frame that follows the press.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine {
  public static class Input {
    public static bool GetKeyDown(KeyCode key) => Keyboard.downFrame.TryGetValue(key, out var frame) && frame == Time.frameCount;
  }
}

namespace UnityEngine.StandIn {
  /// <summary>The stand-in's keyboard (not a Unity API): the host or a test presses keys.</summary>
  public static class Keyboard {
    internal static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();

    /// <summary>The key goes down in the next frame.</summary>
    public static void press(KeyCode key) => downFrame[key] = Time.frameCount + 1;
  }
}

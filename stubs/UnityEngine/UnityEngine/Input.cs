// Stand-in for UnityEngine.Input: there is no device; keys pressed through the stand-in's Keyboard read as down
// during the frame that follows the press.
using UnityEngine.StandIn;

namespace UnityEngine {
  public static class Input {
    public static bool GetKeyDown(KeyCode key) => Keyboard.downFrame.TryGetValue(key, out var frame) && frame == Time.frameCount;
  }
}

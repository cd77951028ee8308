// Replacement of the library's Pointer: the player's pointer (mouse or touch), read from the engine's Input.
using UnityEngine;

namespace com.beltelor.TLPLib.InputUtils {
  public static class Pointer {
    /// <summary>Whether the pointer went down (a press or a touch began) in this frame.</summary>
    public static bool isDown => Input.GetMouseButtonDown(0);
  }
}

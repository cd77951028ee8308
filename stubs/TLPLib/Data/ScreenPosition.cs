// Replacement of the library's ScreenPosition: a point on the screen, in pixels (where the pointer, or the cursor a
// gamepad moves, is).
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  public struct ScreenPosition {
    public readonly Vector2 position;

    public ScreenPosition(Vector2 position) { this.position = position; }

    public override string ToString() => $"{nameof(ScreenPosition)}({position})";
  }
}

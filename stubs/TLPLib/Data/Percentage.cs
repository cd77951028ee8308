// Replacement of the library's Percentage: a fraction from 0 to 1; a value past either end is taken as that end (the
// block-mining HUD shows a block's damage over its hit points, which its last hit takes past 1).
using System;

namespace com.beltelor.TLPLib.Data {
  public struct Percentage {
    public readonly float value;

    public Percentage(float value) {
      this.value = Math.Clamp(value, 0f, 1f);
    }

    public override string ToString() => $"{value * 100:F1}%";
  }
}

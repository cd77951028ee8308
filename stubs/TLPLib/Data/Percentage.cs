// Replacement of the library's Percentage: a fraction from 0 to 1.
using System;

namespace com.beltelor.TLPLib.Data {
  public struct Percentage {
    public readonly float value;

    public Percentage(float value) {
      if (value < 0 || value > 1) throw new ArgumentOutOfRangeException(nameof(value), value, "must be within [0, 1]");
      this.value = value;
    }

    public override string ToString() => $"{value * 100:F1}%";
  }
}

// Replacement of the library's extensions on floats.
using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class FloatExts {
    /// <summary>Where the value lies from range.from (0) to range.to (1), clamped to 0..1.</summary>
    public static float remap01(this float value, FRange range) => Mathf.InverseLerp(range.from, range.to, value);
  }
}

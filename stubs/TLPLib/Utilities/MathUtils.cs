// Replacement of the library's maths helpers.
namespace com.beltelor.TLPLib.Utilities {
  public static class MathUtils {
    /// <summary>The value moved from the range [fromMin, fromMax] to the same place in [toMin, toMax] (not clamped).</summary>
    public static float remap(float value, float fromMin, float fromMax, float toMin, float toMax) =>
      toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
  }
}

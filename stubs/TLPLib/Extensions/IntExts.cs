// Replacement of the library's extensions on ints.
namespace com.beltelor.TLPLib.Extensions {
  public static class IntExts {
    /// <summary>The value as a uint, negative values as 0.</summary>
    public static uint toUIntClamped(this int i) => i < 0 ? 0u : (uint) i;

    /// <summary>The remainder of dividing by <paramref name="mod"/>, from 0 up (also for negative values).</summary>
    public static int modPositive(this int i, int mod) => (i % mod + mod) % mod;

    /// <summary>The value as an int, values above int's largest as the largest.</summary>
    public static int toIntClamped(this uint i) => i > int.MaxValue ? int.MaxValue : (int) i;

    /// <summary>The value rounded to a whole number, as an int (clamped to int's range).</summary>
    public static int toIntClamped(this float f) =>
      f >= int.MaxValue ? int.MaxValue : f <= int.MinValue ? int.MinValue : (int) System.Math.Round(f);

    /// <summary>The value rounded to the nearest whole number.</summary>
    public static int roundToInt(this float f) => (int) System.Math.Round(f);
  }
}

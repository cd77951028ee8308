// Replacement of the library's extensions on ints.
namespace com.beltelor.TLPLib.Extensions {
  public static class IntExts {
    /// <summary>The value as a uint, negative values as 0.</summary>
    public static uint toUIntClamped(this int i) => i < 0 ? 0u : (uint) i;
  }
}

// Replacement of the library's extensions on uints.
namespace com.beltelor.TLPLib.Extensions {
  public static class UIntExts {
    /// <summary>The sum, kept between 0 and uint.MaxValue.</summary>
    public static uint addClamped(this uint u, int add) {
      var sum = (long) u + add;
      return sum < 0 ? 0u : sum > uint.MaxValue ? uint.MaxValue : (uint) sum;
    }
  }
}

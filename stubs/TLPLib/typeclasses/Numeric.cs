// Replacement of the library's Numeric typeclass: arithmetic on a number type, for code written for any of them
// (the debug console's number commands).
namespace com.beltelor.TLPLib.Data.typeclasses {
  public interface Numeric<A> {
    A one { get; }
    A add(A a, A b);
    /// <summary>a - b; for an unsigned type, 0 when b is greater.</summary>
    A subtract(A a, A b);
  }

  public static class Numeric {
    public static readonly Numeric<uint> uInteger = new UIntNumeric();

    sealed class UIntNumeric : Numeric<uint> {
      public uint one => 1;
      public uint add(uint a, uint b) => a + b;
      public uint subtract(uint a, uint b) => a > b ? a - b : 0;
    }
  }
}

// Replacement of the library's ArrayUtils: making arrays.
namespace com.beltelor.TLPLib.Extensions {
  public static class ArrayUtils {
    /// <summary>An array of the values given.</summary>
    public static A[] a<A>(params A[] values) => values;
  }
}

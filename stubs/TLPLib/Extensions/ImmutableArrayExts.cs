// Replacement of the library's extensions on immutable arrays.
using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace com.beltelor.TLPLib.Extensions {
  public static class ImmutableArrayExts {
    /// <summary>The array the immutable array wraps, not copied: it must not be changed.</summary>
    public static A[] internalArray<A>(this ImmutableArray<A> array) => ImmutableCollectionsMarshal.AsArray(array);
  }
}

// Replacement of the library's ImmutableArrayUnsafe: an immutable array made of an array without copying it (the
// array must not be changed afterwards).
using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace com.beltelor.TLPLib.Extensions {
  public static class ImmutableArrayUnsafe {
    public static ImmutableArray<A> createByMove<A>(A[] array) => ImmutableCollectionsMarshal.AsImmutableArray(array);
  }
}

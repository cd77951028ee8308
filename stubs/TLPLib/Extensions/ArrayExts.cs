// Replacement of the library's extensions on arrays.
using System;

namespace com.beltelor.TLPLib.Extensions {
  public static class ArrayExts {
    /// <summary>A new array of the mapper's results, element by element.</summary>
    public static B[] map<A, B>(this A[] source, Func<A, B> mapper) {
      var result = new B[source.Length];
      for (var i = 0; i < source.Length; i++) result[i] = mapper(source[i]);
      return result;
    }

    /// <summary>A new array: this one's elements, then the other's.</summary>
    public static A[] concat<A>(this A[] source, A[] other) {
      var result = new A[source.Length + other.Length];
      source.CopyTo(result, 0);
      other.CopyTo(result, source.Length);
      return result;
    }
  }
}

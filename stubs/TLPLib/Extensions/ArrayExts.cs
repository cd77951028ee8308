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
    /// <summary>Takes the element at the index out, moving the ones after it one place down, and puts
    /// <paramref name="last"/> in the freed last place.</summary>
    public static void removeAt<A>(this A[] array, int index, A last) {
      Array.Copy(array, index + 1, array, index, array.Length - index - 1);
      array[array.Length - 1] = last;
    }

    public static A[] concat<A>(this A[] source, A[] other) {
      var result = new A[source.Length + other.Length];
      source.CopyTo(result, 0);
      other.CopyTo(result, source.Length);
      return result;
    }
  }
}

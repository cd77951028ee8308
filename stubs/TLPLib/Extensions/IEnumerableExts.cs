// Replacement of the library's extensions on sequences.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class IEnumerableExts {
    /// <summary>The values of the Somes that <paramref name="f"/> gives, in order.</summary>
    public static IEnumerable<B> collect<A, B>(this IEnumerable<A> enumerable, Func<A, Option<B>> f) {
      foreach (var a in enumerable)
        foreach (var b in f(a)) yield return b;
    }

    /// <summary>The elements as text, between <paramref name="start"/> and <paramref name="end"/>.</summary>
    public static string mkStringEnum<A>(this IEnumerable<A> enumerable, string separator, string start, string end) =>
      start + string.Join(separator, enumerable.Select(a => a?.ToString() ?? "null")) + end;
  }
}

// Replacement of the library's extensions on lists.
using System.Collections.Generic;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class IListExts {
    public static bool nonEmpty<A>(this IList<A> list) => list.Count != 0;
    public static bool isEmpty<A>(this IList<A> list) => list.Count == 0;

    /// <summary>Whether an element matches, looked for by index (no enumerator is made).</summary>
    public static bool anyGCFree<A>(this IList<A> list, System.Func<A, bool> predicate) {
      for (var i = 0; i < list.Count; i++)
        if (predicate(list[i])) return true;
      return false;
    }

    /// <summary>Shuffles the list in place (Fisher-Yates), drawing from the generator.</summary>
    public static void shuffle<A>(this IList<A> list, ref Rng rng) {
      for (var i = list.Count - 1; i > 0; i--) {
        var j = rng.nextIntInRange(new Range(0, i), ref rng);
        (list[i], list[j]) = (list[j], list[i]);
      }
    }

    /// <summary>The list's indexes, from 0 to the last one (both included).</summary>
    public static Range indexRange<A>(this IList<A> list) => new Range(0, list.Count - 1);

    /// <summary>The element at the index; None outside the list.</summary>
    public static Option<A> get<A>(this IList<A> list, int index) =>
      index >= 0 && index < list.Count ? F.some(list[index]) : Option<A>.None;
  }
}

// Replacement of the library's extensions on lists.
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class IListExts {
    public static bool nonEmpty<A>(this IList<A> list) => list.Count != 0;
    public static bool isEmpty<A>(this IList<A> list) => list.Count == 0;

    /// <summary>The element at the index; None outside the list.</summary>
    public static Option<A> get<A>(this IList<A> list, int index) =>
      index >= 0 && index < list.Count ? F.some(list[index]) : Option<A>.None;
  }
}

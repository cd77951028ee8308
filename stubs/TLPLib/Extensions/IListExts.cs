// Replacement of the library's extensions on lists.
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Extensions {
  public static class IListExts {
    public static bool nonEmpty<A>(this IList<A> list) => list.Count != 0;
    public static bool isEmpty<A>(this IList<A> list) => list.Count == 0;
  }
}

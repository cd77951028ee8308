// Replacement of the library's extensions on collections.
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Extensions {
  public static class ICollectionExts {
    public static bool isEmpty<A>(this ICollection<A> collection) => collection.Count == 0;
    public static bool nonEmpty<A>(this ICollection<A> collection) => collection.Count != 0;

    public static void addAll<A>(this ICollection<A> collection, IEnumerable<A> items) {
      foreach (var item in items) collection.Add(item);
    }
  }
}

// Replacement of the library's extensions on collections.
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Extensions {
  public static class ICollectionExts {
    public static void addAll<A>(this ICollection<A> collection, IEnumerable<A> items) {
      foreach (var item in items) collection.Add(item);
    }
  }
}

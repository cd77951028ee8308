// Replacement of the library's extensions on sequences.
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class IEnumerableExts {
    /// <summary>One of the elements picked at random (engine's Random), None when there are none.</summary>
    public static Option<A> random<A>(this IEnumerable<A> enumerable) {
      var list = enumerable as IList<A> ?? enumerable.ToList();
      return list.Count == 0 ? F.none<A>() : F.some(list[UnityEngine.Random.Range(0, list.Count)]);
    }
  }
}

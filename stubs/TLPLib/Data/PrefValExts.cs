// Replacement of the library's extensions on prefs values.
using System.Collections.Immutable;

namespace com.beltelor.TLPLib.Data {
  public static class PrefValExts {
    /// <summary>Empties the saved set.</summary>
    public static void clear<A>(this PrefVal<ImmutableHashSet<A>> pref) => pref.value = pref.value.Clear();
  }
}

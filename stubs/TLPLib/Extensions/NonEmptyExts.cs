// Replacement of the library's extensions on non-empty collections that the game reaches with its Extensions using.
using System.Collections.Immutable;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Data;

namespace com.beltelor.TLPLib.Extensions {
  public static class NonEmptyExts {
    /// <summary>One of the elements, picked with the generator.</summary>
    public static A random<A>(this NonEmpty<ImmutableList<A>> nonEmpty, ref Rng rng) =>
      nonEmpty.a[rng.nextIntInRange(new Range(0, nonEmpty.a.Count - 1), ref rng)];
  }
}

// Replacement of the library's NonEmpty: a collection known to hold at least one element.
using System.Collections.Immutable;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Collection {
  public struct NonEmpty<A> {
    public readonly A a;
    internal NonEmpty(A a) { this.a = a; }
    public override string ToString() => $"NonEmpty({a})";
    public static implicit operator A(NonEmpty<A> nonEmpty) => nonEmpty.a;
  }

  public static class NonEmpty {
    /// <summary>Some when the collection has elements, None when it is empty.</summary>
    public static A head<A>(this NonEmpty<ImmutableArray<A>> nonEmpty) => nonEmpty.a[0];

    /// <summary>One of the elements, picked with the generator.</summary>
    public static A random<A>(this NonEmpty<ImmutableList<A>> nonEmpty, ref Data.Rng rng) =>
      nonEmpty.a[rng.nextIntInRange(new Data.Range(0, nonEmpty.a.Count - 1), ref rng)];

    public static Option<NonEmpty<A[]>> toNonEmpty<A>(this A[] array) =>
      array.Length == 0 ? F.none<NonEmpty<A[]>>() : F.some(new NonEmpty<A[]>(array));
    public static Option<NonEmpty<ImmutableArray<A>>> toNonEmpty<A>(this ImmutableArray<A> array) =>
      array.IsEmpty ? F.none<NonEmpty<ImmutableArray<A>>>() : F.some(new NonEmpty<ImmutableArray<A>>(array));
    public static Option<NonEmpty<ImmutableList<A>>> toNonEmpty<A>(this ImmutableList<A> list) =>
      list.IsEmpty ? F.none<NonEmpty<ImmutableList<A>>>() : F.some(new NonEmpty<ImmutableList<A>>(list));
  }
}

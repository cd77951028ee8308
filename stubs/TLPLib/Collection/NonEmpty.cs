// Replacement of the library's NonEmpty: a collection known to hold at least one element.
using System.Collections.Immutable;
using System.Linq;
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

    /// <summary>The elements mapped, in their order (still at least one).</summary>
    public static NonEmpty<ImmutableList<B>> map<A, B>(this NonEmpty<ImmutableList<A>> nonEmpty, System.Func<A, B> mapper) =>
      new NonEmpty<ImmutableList<B>>(nonEmpty.a.Select(mapper).ToImmutableList());

    public static NonEmpty<ImmutableArray<A>> ToImmutableArray<A>(this NonEmpty<ImmutableList<A>> nonEmpty) =>
      new NonEmpty<ImmutableArray<A>>(nonEmpty.a.ToImmutableArray());

    public static Option<NonEmpty<A[]>> toNonEmpty<A>(this A[] array) =>
      array.Length == 0 ? F.none<NonEmpty<A[]>>() : F.some(new NonEmpty<A[]>(array));
    public static Option<NonEmpty<ImmutableArray<A>>> toNonEmpty<A>(this ImmutableArray<A> array) =>
      array.IsEmpty ? F.none<NonEmpty<ImmutableArray<A>>>() : F.some(new NonEmpty<ImmutableArray<A>>(array));
    public static Option<NonEmpty<ImmutableList<A>>> toNonEmpty<A>(this ImmutableList<A> list) =>
      list.IsEmpty ? F.none<NonEmpty<ImmutableList<A>>>() : F.some(new NonEmpty<ImmutableList<A>>(list));
  }
}

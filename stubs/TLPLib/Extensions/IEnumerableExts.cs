// Replacement of the library's extensions on sequences.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class IEnumerableExts {
    /// <summary>The values of the Somes that <paramref name="f"/> gives, in order.</summary>
    public static IEnumerable<B> collect<A, B>(this IEnumerable<A> enumerable, Func<A, Option<B>> f) {
      foreach (var a in enumerable)
        foreach (var b in f(a)) yield return b;
    }

    /// <summary>The elements as text, between <paramref name="start"/> and <paramref name="end"/>.</summary>
    public static string mkStringEnum<A>(this IEnumerable<A> enumerable, string separator, string start = "[", string end = "]") =>
      start + string.Join(separator, enumerable.Select(a => a?.ToString() ?? "null")) + end;

    /// <summary>The elements as text, between <paramref name="start"/> and <paramref name="end"/>.</summary>
    public static string mkString<A>(this IEnumerable<A> enumerable, string separator, string start = "[", string end = "]") =>
      enumerable.mkStringEnum(separator, start, end);

    /// <summary>The entries as a dictionary (a key given twice is an error).</summary>
    public static Dictionary<K, V> toDict<K, V>(this IEnumerable<KeyValuePair<K, V>> entries) {
      var dict = new Dictionary<K, V>();
      foreach (var kv in entries) dict.Add(kv.Key, kv.Value);
      return dict;
    }

    /// <summary>The elements followed by one more.</summary>
    public static IEnumerable<A> Concat<A>(this IEnumerable<A> enumerable, A a) => Enumerable.Concat(enumerable, new[] { a });

    /// <summary>The first element that matches, None when none does.</summary>
    /// <summary>The first Some the function gives, going through in order.</summary>
    public static Option<B> collectFirst<A, B>(this IEnumerable<A> enumerable, Func<A, Option<B>> f) {
      foreach (var a in enumerable) {
        var b = f(a);
        if (b.isSome) return b;
      }
      return Option<B>.None;
    }

    public static IEnumerable<A> flatten<A>(this IEnumerable<IEnumerable<A>> enumerable) => enumerable.SelectMany(a => a);
    /// <summary>The values of the Somes.</summary>
    public static IEnumerable<A> flatten<A>(this IEnumerable<Option<A>> enumerable) => enumerable.SelectMany(a => a);
    public static IEnumerable<A> asEnumerable<A>(this IEnumerable<A> enumerable) => enumerable;
    /// <summary>Both sequences, one after the other, as a sequence of their common type.</summary>
    public static IEnumerable<A> Concat3<A>(this IEnumerable<A> enumerable, IEnumerable<A> other) => Enumerable.Concat(enumerable, other);
    /// <summary>Pairs of elements at the same place, as long as the shorter sequence.</summary>
    public static IEnumerable<Tpl<A, B>> zip<A, B>(this IEnumerable<A> enumerable, IEnumerable<B> other) =>
      enumerable.Zip(other, (a, b) => new Tpl<A, B>(a, b));

    public static Option<A> headOption<A>(this IEnumerable<A> enumerable) {
      foreach (var a in enumerable) return F.some(a);
      return Option<A>.None;
    }

    public static Option<A> find<A>(this IEnumerable<A> enumerable, Func<A, bool> predicate) {
      foreach (var a in enumerable)
        if (predicate(a)) return F.some(a);
      return Option<A>.None;
    }

    public static bool contains<A>(this IEnumerable<A> enumerable, A a) => enumerable.Contains(a);

    /// <summary>One of the elements picked at random (engine's Random), None when there are none.</summary>
    public static Option<A> random<A>(this IEnumerable<A> enumerable) {
      var list = enumerable as IList<A> ?? enumerable.ToList();
      return list.Count == 0 ? F.none<A>() : F.some(list[UnityEngine.Random.Range(0, list.Count)]);
    }

    /// <summary>One of the elements picked with the generator, None when there are none.</summary>
    public static Option<A> random<A>(this IEnumerable<A> enumerable, ref Rng rng) {
      var list = enumerable as IList<A> ?? enumerable.ToList();
      return list.Count == 0 ? F.none<A>() : F.some(list[rng.nextIntInRange(new Data.Range(0, list.Count - 1), ref rng)]);
    }

    /// <summary>The elements ordered by a key computed once for each element (so a key drawn at random is safe);
    /// equal keys keep their order.</summary>
    public static IEnumerable<A> OrderBySafe<A, K>(this IEnumerable<A> enumerable, Func<A, K> key) =>
      enumerable.Select(a => (a, key: key(a))).ToList().OrderBy(t => t.key).Select(t => t.a);

    /// <summary>The index of the first element that matches; None when none does.</summary>
    public static Option<int> indexWhere<A>(this IEnumerable<A> enumerable, Func<A, bool> predicate) {
      var idx = 0;
      foreach (var a in enumerable) {
        if (predicate(a)) return F.some(idx);
        idx++;
      }
      return Option<int>.None;
    }

    /// <summary>The elements that match, and those that do not, each in their order.</summary>
    public static Tpl<System.Collections.Immutable.ImmutableList<A>, System.Collections.Immutable.ImmutableList<A>> partition<A>(
      this IEnumerable<A> enumerable, Func<A, bool> predicate
    ) {
      var all = enumerable.ToList();
      return F.t(
        System.Collections.Immutable.ImmutableList.CreateRange(all.Where(predicate)),
        System.Collections.Immutable.ImmutableList.CreateRange(all.Where(a => !predicate(a)))
      );
    }

    /// <summary>The same elements, as ones of a base type.</summary>
    public static IEnumerable<B> upcast<A, B>(this IEnumerable<A> enumerable) where A : B => enumerable.Select(a => (B) a);
  }
}

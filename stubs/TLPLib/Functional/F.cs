// Replacement of the library's F: constructors of the functional types.
using System;
using com.beltelor.TLPLib.Logger;

namespace com.beltelor.TLPLib.Functional {
  public static class F {
    public static readonly None none_ = new None();
    public static readonly Unit unit = Unit._;

    public static Option<A> some<A>(A a) => new Option<A>(a);
    public static Option<A> none<A>() => Option<A>.None;

    /// <summary>Some unless the value is null (a destroyed engine object counts as null).</summary>
    public static Option<A> opt<A>(A a) where A : class =>
      a is UnityEngine.Object o ? (o ? some(a) : Option<A>.None) : a == null ? Option<A>.None : some(a);

    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Tpl<A, B, C> t<A, B, C>(A a, B b, C c) => new Tpl<A, B, C>(a, b, c);
    public static Tpl<A, B, C, D> t<A, B, C, D>(A a, B b, C c, D d) => new Tpl<A, B, C, D>(a, b, c, d);

    public static These<A, B> these<A, B>(A a, B b) => new These<A, B>(a, some(b));
    public static These<A, B> thiz<A, B>(A a) => new These<A, B>(a, Option<B>.None);

    public static LazyVal<A> lazy<A>(Func<A> get) => new LazyValImpl<A>(get);

    /// <summary>A lazy value that is computed already.</summary>
    public static LazyVal<A> lazyLift<A>(A value) {
      var lazyVal = lazy(() => value);
      var _ = lazyVal.strict;
      return lazyVal;
    }

    /// <summary>A list of the values given.</summary>
    public static System.Collections.Generic.List<A> list<A>(params A[] values) => new System.Collections.Generic.List<A>(values);

    /// <summary>A successful result (its error would be an ErrorMsg).</summary>
    public static Either<ErrorMsg, B> right<B>(B value) => new Either<ErrorMsg, B>(value);
    /// <summary>Or as a function value.</summary>
    public static bool or2(bool a, bool b) => a || b;
    /// <summary>A dictionary entry.</summary>
    public static System.Collections.Generic.KeyValuePair<K, V> kv<K, V>(K key, V value) =>
      new System.Collections.Generic.KeyValuePair<K, V>(key, value);

    /// <summary>Addition as a function, to combine two values (e.g. two zipped reactive values).</summary>
    public static float add2F(float a, float b) => a + b;
    /// <summary>A lazy value that logs (debug) when it is computed.</summary>
    public static LazyVal<A> loggedLazy<A>(string name, Fn<A> get) => new LazyValImpl<A>(() => {
      if (Logger.Log.d.isDebug()) Logger.Log.d.debug($"Computing lazy value '{name}'");
      return get();
    });

    /// <summary>Runs the action, catching what it throws.</summary>
    public static Try<Unit> doTry(Action action) {
      try {
        action();
        return new Try<Unit>(unit);
      }
      catch (Exception e) {
        return new Try<Unit>(e);
      }
    }

    public static A[] emptyArray<A>() => Array.Empty<A>();

    /// <summary>Both are true (a function to combine two values with).</summary>
    public static bool and2(bool a, bool b) => a && b;

    public static System.Collections.Generic.Dictionary<K, V> dict<K, V>(params Tpl<K, V>[] entries) {
      var dict = new System.Collections.Generic.Dictionary<K, V>();
      foreach (var entry in entries) dict.Add(entry._1, entry._2);
      return dict;
    }

    /// <summary>Disposing it does nothing.</summary>
    public static readonly IDisposable emptyDisposable = new EmptyDisposable();

    sealed class EmptyDisposable : IDisposable { public void Dispose() { } }
  }
}

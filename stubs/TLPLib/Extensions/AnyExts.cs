// Replacement of the library's extensions on any value.
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class AnyExts {
    public static Option<A> some<A>(this A a) => F.some(a);
    public static Option<A> opt<A>(this A a) where A : class => F.opt(a);
    /// <summary>The value as its supertype B; the second argument only names B.</summary>
    public static B upcast<A, B>(this A a, B example) where A : B => a;
    /// <summary>The value as its supertype B.</summary>
    public static B upcast<A, B>(this A a) where A : B => a;
    /// <summary>Runs the action on the value, then gives the value back.</summary>
    public static A tap<A>(this A a, System.Action<A> action) {
      action(a);
      return a;
    }
    /// <summary>A sequence of just this value.</summary>
    public static IEnumerable<A> Yield<A>(this A a) {
      yield return a;
    }
    /// <summary>The function applied to the value.</summary>
    public static B mapVal<A, B>(this A a, System.Func<A, B> f) => f(a);
    /// <summary>Says that the value was made for what making it does (a request sent, a binding set up): it is dropped.</summary>
    public static void forSideEffects<A>(this A a) { }

    /// <summary>Some of the value when the condition holds, else None.</summary>
    public static Option<A> opt<A>(this bool condition, A value) => condition ? F.some(value) : Option<A>.None;
    /// <summary>Some of the value made when the condition holds, else None (nothing is made).</summary>
    public static Option<A> opt<A>(this bool condition, System.Func<A> value) => condition ? F.some(value()) : Option<A>.None;

    /// <summary>Starts a cast of the value: <c>a.cast().to&lt;B&gt;()</c> is the value as a B, or an error saying
    /// what it is.</summary>
    public static CastBuilder<A> cast<A>(this A a) where A : class => new CastBuilder<A>(a);

    public struct CastBuilder<A> where A : class {
      readonly A a;
      public CastBuilder(A a) { this.a = a; }

      public B to<B>() where B : class =>
        a as B ?? throw new System.InvalidCastException($"Can't cast {a?.GetType().FullName ?? "null"} to {typeof(B).FullName}");
    }

    /// <summary>A reactive reference holding the value.</summary>
    public static Reactive.IRxRef<A> toRxRef<A>(this A value) => Reactive.RxRef.a(value);
  }
}

// Replacement of the library's operators on futures that give reactive values.
using System;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.TLPLib.Concurrent {
  public static class FutureExts {
    /// <summary>map with the library's own function delegate.</summary>
    public static Future<B> map<A, B>(this Future<A> future, Fn<A, B> mapper) => future.map(a => mapper(a));

    /// <summary>onComplete with the library's own action delegate.</summary>
    public static void onComplete<A>(this Future<A> future, Act<A> action) => future.onComplete(a => action(a));

    /// <summary>None until the future completes, then its value.</summary>
    public static IRxVal<Option<A>> toRxVal<A>(this Future<A> future) => future.toRxVal(Option<A>.None, F.some);

    public static IRxVal<A> toRxVal<A>(this Future<A> future, A whileNotCompleted) => future.toRxVal(whileNotCompleted, a => a);

    /// <summary>The value of the future's reactive value once it completes, <paramref name="whileNotCompleted"/> before.</summary>
    public static IRxVal<A> toRxVal<A>(this Future<IRxVal<A>> future, A whileNotCompleted) =>
      future.toRxVal().flatMap(opt => opt.getOrElse(RxVal.cached(whileNotCompleted)));

    public static Future<A[]> sequence<A>(this System.Collections.Generic.IEnumerable<Future<A>> futures) =>
      Future.sequence(futures);

    /// <summary>The future's value; a None never completes.</summary>
    public static Future<A> extract<A>(this Option<Future<A>> opt) =>
      opt.fold(Future.unfulfilled<A>, f => f);

    /// <summary>The value of a Some; a None never completes.</summary>
    public static Future<A> extract<A>(this Future<Option<A>> future) => future.collect(a => a);

    /// <summary>The value of a successful result; an error is logged and the future then never completes.</summary>
    public static Future<R> dropError<L, R>(this Future<Either<L, R>> future) =>
      future.collect(either => {
        foreach (var error in either.leftValue) Log.d.error($"Future failed: {error}");
        return either.rightValue;
      });

    /// <summary>Its value mapped once the future completes, <paramref name="whileNotCompleted"/> before.</summary>
    public static IRxVal<B> toRxVal<A, B>(this Future<A> future, B whileNotCompleted, System.Func<A, B> mapper) {
      var rx = RxRef.a(whileNotCompleted);
      future.onComplete(a => rx.value = mapper(a));
      return rx;
    }
  }
}

// Replacement of the library's operators on futures that give reactive values.
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.TLPLib.Concurrent {
  public static class FutureExts {
    /// <summary>None until the future completes, then its value.</summary>
    public static IRxVal<Option<A>> toRxVal<A>(this Future<A> future) => future.toRxVal(Option<A>.None, F.some);

    public static IRxVal<A> toRxVal<A>(this Future<A> future, A whileNotCompleted) => future.toRxVal(whileNotCompleted, a => a);

    /// <summary>The value of the future's reactive value once it completes, <paramref name="whileNotCompleted"/> before.</summary>
    public static IRxVal<A> toRxVal<A>(this Future<IRxVal<A>> future, A whileNotCompleted) =>
      future.toRxVal().flatMap(opt => opt.getOrElse(RxVal.cached(whileNotCompleted)));

    static IRxVal<B> toRxVal<A, B>(this Future<A> future, B whileNotCompleted, System.Func<A, B> mapper) {
      var rx = RxRef.a(whileNotCompleted);
      future.onComplete(a => rx.value = mapper(a));
      return rx;
    }
  }
}

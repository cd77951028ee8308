// Replacement of the library's Future and Promise: a value that comes later, once; the Promise is the side that
// gives it. Listeners run when it comes, or at once when it is already there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Functional.higher_kinds;

namespace com.beltelor.TLPLib.Concurrent {
  public interface Promise<A> {
    /// <summary>Completes the future; completing it twice is an error.</summary>
    void complete(A value);
    /// <summary>Completes the future unless it is complete already; returns whether it did.</summary>
    bool tryComplete(A value);
  }

  public sealed class Future<A> : HigherKind<Future.W, A> {
    Option<A> _value;
    List<Action<A>> listeners = new List<Action<A>>();

    Future() { }

    public Option<A> value => _value;
    public bool isCompleted => _value.isSome;

    public static Future<A> successful(A value) => new Future<A> { _value = F.some(value), listeners = null };
    public static Future<A> unfulfilled => new Future<A>();

    public static Future<A> async(out Promise<A> promise) {
      var future = new Future<A>();
      promise = new PromiseImpl(future);
      return future;
    }

    /// <summary>A future the body completes through the promise it is given.</summary>
    public static Future<A> async(Action<Promise<A>> body) => Future.a(body);

    public void onComplete(Action<A> action) {
      if (_value.valueOut(out var a)) action(a);
      else listeners.Add(action);
    }

    /// <summary>As onComplete; unsubscribing before completion drops the action.</summary>
    public ISubscription onCompleteCancellable(Action<A> action) {
      if (_value.valueOut(out var a)) {
        action(a);
        return Subscription.empty;
      }
      var subscription = new Subscription(() => listeners?.Remove(action));
      listeners.Add(action);
      return subscription;
    }

    public Future<B> map<B>(Func<A, B> mapper) {
      if (_value.valueOut(out var a)) return Future<B>.successful(mapper(a));
      var result = Future<B>.async(out var p);
      onComplete(v => p.complete(mapper(v)));
      return result;
    }

    public Future<B> flatMap<B>(Func<A, Future<B>> mapper) {
      var result = Future<B>.async(out var p);
      onComplete(v => mapper(v).onComplete(p.complete));
      return result;
    }

    /// <summary>Completes with what <paramref name="collector"/> makes of the value; never, when it makes None.</summary>
    public Future<B> collect<B>(Func<A, Option<B>> collector) {
      var result = Future<B>.async(out var p);
      onComplete(a => { foreach (var b in collector(a)) p.complete(b); });
      return result;
    }

    public Future<Tpl<A, B>> zip<B>(Future<B> other) => zip(other, F.t);
    public Future<C> zip<B, C>(Future<B> other, Func<A, B, C> mapper) => flatMap(a => other.map(b => mapper(a, b)));

    /// <summary>A future the body completes through the promise; the body also gets the future, to act on its completion.</summary>
    public static Future<A> async(Action<Promise<A>, Future<A>> body) {
      var future = async(out var promise);
      body(promise, future);
      return future;
    }

    bool tryComplete(A value) {
      if (_value.isSome) return false;
      _value = F.some(value);
      var toCall = listeners;
      listeners = null;
      foreach (var listener in toCall) listener(value);
      return true;
    }

    public override string ToString() => _value.fold("Future(<not completed>)", a => $"Future({a})");

    sealed class PromiseImpl : Promise<A> {
      readonly Future<A> future;
      public PromiseImpl(Future<A> future) { this.future = future; }

      public void complete(A value) {
        if (!future.tryComplete(value))
          throw new InvalidOperationException($"Can't complete {future} with {value}: it is complete already");
      }

      public bool tryComplete(A value) => future.tryComplete(value);
    }
  }

  public static class Future {
    /// <summary>The witness type of Future as a higher kind.</summary>
    public struct W { }
    public static Future<A> successful<A>(A value) => Future<A>.successful(value);
    public static Future<A> unfulfilled<A>() => Future<A>.unfulfilled;
    public static Future<A> async<A>(out Promise<A> promise) => Future<A>.async(out promise);

    /// <summary>A future that <paramref name="body"/> completes through the promise it is given.</summary>
    public static Future<A> a<A>(Action<Promise<A>> body) {
      var future = async<A>(out var promise);
      body(promise);
      return future;
    }

    /// <summary>Completes with <paramref name="value"/> after <paramref name="duration"/> of game time.</summary>
    public static Future<A> delay<A>(Duration duration, A value) =>
      a<A>(p => ASync.WithDelay(duration.seconds, () => p.complete(value)));

    /// <summary>Completes with what <paramref name="value"/> gives, run after <paramref name="duration"/> of game time.</summary>
    public static Future<A> delay<A>(Duration duration, Func<A> value) =>
      a<A>(p => ASync.WithDelay(duration.seconds, () => p.complete(value())));

    /// <summary>Completes when the coroutine ends.</summary>
    public static Future<Unit> fromCoroutine(IEnumerator routine) =>
      a<Unit>(p => ASync.StartCoroutine(completeAfter(routine, p)));

    static IEnumerator completeAfter(IEnumerator routine, Promise<Unit> p) {
      yield return routine;
      p.complete(F.unit);
    }

    /// <summary>The values of all the futures, in their order, once all are complete.</summary>
    public static Future<A[]> sequence<A>(IEnumerable<Future<A>> futures) =>
      futures.Aggregate(
        successful(ImmutableList<A>.Empty),
        (acc, f) => acc.zip(f, (list, a) => list.Add(a))
      ).map(list => list.ToArray());
  }
}

// Replacement of the library's operators on reactive values: each gives a value derived from its sources (see
// DerivedRxVal), which follows them while it is watched.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Reactive {
  public static class RxValOps {
    public static IRxVal<A> asVal<A>(this IRxVal<A> rx) => rx;

    /// <summary>Subscribes for as long as the value lives.</summary>
    public static ISubscription subscribe<A>(this IRxVal<A> rx, Action<A> onEvent) =>
      rx.subscribe(NoOpDisposableTracker.instance, onEvent);

    /// <summary>Subscribes for as long as the game object lives.</summary>
    public static ISubscription subscribe<A>(this IRxVal<A> rx, UnityEngine.GameObject gameObject, Action<A> onEvent) =>
      rx.subscribe(gameObject.asDisposableTracker(), onEvent);

    /// <summary>Runs the action on each change of the value (not on the value it has now), for as long as it lives.</summary>
    public static ISubscription onUpdate<A>(this IRxVal<A> rx, Action<A> onChange) =>
      rx.changedValues().subscribe(NoOpDisposableTracker.instance, onChange);


    /// <summary>Whether any of the values is <paramref name="searchedValue"/> now; false when there are none.</summary>
    public static IRxVal<bool> anyOf(IEnumerable<IRxVal<bool>> vals, bool searchedValue = true) =>
      vals.Aggregate(RxVal.cached(false), (acc, rx) => acc.zip(rx, (found, b) => found || b == searchedValue));

    public static IRxVal<B> map<A, B>(this IRxVal<A> rx, Func<A, B> mapper) =>
      new DerivedRxVal<B>(
        () => mapper(rx.value),
        push => rx.subscribe(NoOpDisposableTracker.instance, a => push(mapper(a)))
      );

    /// <summary>The value of the reactive value that <paramref name="mapper"/> picks for the source's current value.</summary>
    public static IRxVal<B> flatMap<A, B>(this IRxVal<A> rx, Func<A, IRxVal<B>> mapper) =>
      new DerivedRxVal<B>(
        () => mapper(rx.value).value,
        push => {
          var inner = Subscription.empty;
          var outer = rx.subscribe(NoOpDisposableTracker.instance, a => {
            inner.unsubscribe();
            inner = mapper(a).subscribe(NoOpDisposableTracker.instance, push);
          });
          return new Subscription(() => {
            outer.unsubscribe();
            inner.unsubscribe();
          });
        }
      );

    public static IRxVal<Option<B>> optFlatMap<A, B>(this IRxVal<Option<A>> rx, Func<A, IRxVal<B>> mapper) =>
      rx.flatMap(opt => opt.fold(RxVal.cached(Option<B>.None), a => mapper(a).map(F.some)));

    public static IRxVal<Option<B>> optFlatMap<A, B>(this IRxVal<Option<A>> rx, Func<A, IRxVal<Option<B>>> mapper) =>
      rx.flatMap(opt => opt.fold(RxVal.cached(Option<B>.None), mapper));

    /// <summary>A value that is None while there is no reactive value, else the reactive value's value.</summary>
    public static IRxVal<Option<A>> extract<A>(this Option<IRxVal<A>> opt) =>
      opt.fold(RxVal.cached(Option<A>.None), rx => rx.map(F.some));

    /// <summary>The function of all the values, following each of them.</summary>
    public static IRxVal<B> traverse<A, B>(this IEnumerable<IRxVal<A>> rxs, Func<IEnumerable<A>, B> f) {
      var sources = rxs.ToArray();
      return new DerivedRxVal<B>(
        () => f(sources.Select(rx => rx.value).ToArray()),
        push => {
          var ready = false;
          var subscriptions = sources
            .Select(rx => rx.subscribe(NoOpDisposableTracker.instance, _ => {
              if (ready) push(f(sources.Select(r => r.value).ToArray()));
            }))
            .ToArray();
          ready = true;
          push(f(sources.Select(rx => rx.value).ToArray()));
          return new Subscription(() => {
            foreach (var s in subscriptions) s.unsubscribe();
          });
        }
      );
    }

    public static IRxVal<C> zip<A, B, C>(this IRxVal<A> a, IRxVal<B> b, Func<A, B, C> func) =>
      new DerivedRxVal<C>(
        () => func(a.value, b.value),
        push => {
          A lastA = default;
          B lastB = default;
          var ready = false;
          var subA = a.subscribe(NoOpDisposableTracker.instance, v => { lastA = v; if (ready) push(func(lastA, lastB)); });
          var subB = b.subscribe(NoOpDisposableTracker.instance, v => { lastB = v; if (ready) push(func(lastA, lastB)); });
          ready = true;
          push(func(lastA, lastB));
          return new Subscription(() => {
            subA.unsubscribe();
            subB.unsubscribe();
          });
        }
      );

    public static IRxVal<Tpl<A, B>> zip<A, B>(this IRxVal<A> a, IRxVal<B> b) => a.zip(b, F.t);

    public static IRxVal<D> zip<A, B, C, D>(this IRxVal<A> a, IRxVal<B> b, IRxVal<C> c, Func<A, B, C, D> func) =>
      a.zip(b, F.t).zip(c, (ab, cv) => func(ab._1, ab._2, cv));

    /// <summary>The value as (previous if any, current): the value it has when subscribed comes with None.</summary>
    public static IObservable<Tpl<Option<A>, A>> changesOpt<A>(this IRxVal<A> rx) => rx.changesOpt(F.t);

    public static IObservable<B> changesOpt<A, B>(this IRxVal<A> rx, Func<Option<A>, A, B> mapper) =>
      new AnonymousObservable<B>((tracker, onEvent) => {
        var previous = Option<A>.None;
        return rx.subscribe(tracker, a => {
          var old = previous;
          previous = F.some(a);
          onEvent(mapper(old, a));
        });
      });

    /// <summary>Each change of the value as (previous, current); the value it has when subscribed is not a change.</summary>
    public static IObservable<Tpl<A, A>> changes<A>(this IRxVal<A> rx) =>
      new AnonymousObservable<Tpl<A, A>>((tracker, onEvent) => {
        var hasPrevious = false;
        A previous = default;
        return rx.subscribe(tracker, a => {
          var had = hasPrevious;
          var old = previous;
          hasPrevious = true;
          previous = a;
          if (had) onEvent(F.t(old, a));
        });
      });

    /// <summary>The mapper applied inside the optional value.</summary>
    public static IRxVal<Option<B>> mapT<A, B>(this IRxVal<Option<A>> rx, Func<A, B> mapper) =>
      rx.map(opt => opt.map(mapper));

    /// <summary>The new value on each change; the value it has when subscribed is not a change.</summary>
    public static IObservable<A> changedValues<A>(this IRxVal<A> rx) => rx.changes().map(t => t._2);
  }

  public static class IEnumerableRxValExts {
    /// <summary>Whether any of the values is true; a cached one follows them all the time, keeping its value.</summary>
    public static IRxVal<bool> anyOf(this IEnumerable<IRxVal<bool>> vals, bool cache) {
      var any = RxValOps.anyOf(vals);
      if (!cache) return any;
      var cached = RxRef.a(any.value);
      any.subscribe(NoOpDisposableTracker.instance, v => cached.value = v);
      return cached;
    }
  }
}

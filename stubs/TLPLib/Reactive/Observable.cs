// Replacement of the library's reactive streams: observables that push events to their subscribers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Reactive {
  public interface IObservable<out A> {
    ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent);
  }

  /// <summary>The base of the library's observables.</summary>
  public abstract class Observable<A> : IObservable<A> {
    /// <summary>An observable that never has an event.</summary>
    public static readonly Observable<A> empty = new AnonymousObservable<A>((tracker, onEvent) => Subscription.empty);

    public abstract ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent);

    /// <summary>The events of both.</summary>
    public static IObservable<A> operator |(IObservable<A> a, Observable<A> b) => a.join(b);
  }

  /// <summary>An observable that pushes what it is given to its subscribers, in subscription order.</summary>
  public class Subject<A> : Observable<A>, IObserver<A> {
    readonly List<(Action<A> onEvent, ISubscription subscription)> subscribers = new List<(Action<A>, ISubscription)>();

    public override ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent) {
      Subscription subscription = null;
      subscription = new Subscription(() => subscribers.RemoveAll(s => s.subscription == subscription));
      subscribers.Add((onEvent, subscription));
      tracker.track(subscription);
      return subscription;
    }

    public void push(A value) {
      foreach (var s in subscribers.ToArray())
        if (s.subscription.isSubscribed) s.onEvent(value);
    }
  }

  sealed class AnonymousObservable<A> : Observable<A> {
    readonly Func<IDisposableTracker, Action<A>, ISubscription> subscribeFn;
    public AnonymousObservable(Func<IDisposableTracker, Action<A>, ISubscription> subscribeFn) { this.subscribeFn = subscribeFn; }
    public override ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent) => subscribeFn(tracker, onEvent);
  }

  public static class Observable {
    /// <summary>An event in every frame's Update, from the frame after subscribing.</summary>
    public static readonly IObservable<Unit> everyFrame = new AnonymousObservable<Unit>((tracker, onEvent) => {
      var coroutine = ASync.StartCoroutine(everyFrameEnumerator(onEvent));
      var subscription = new Subscription(coroutine.stop);
      tracker.track(subscription);
      return subscription;
    });

    static IEnumerator everyFrameEnumerator(Action<Unit> onEvent) {
      while (true) {
        yield return null;
        onEvent(F.unit);
      }
    }
  }

  public static class ObservableOps {
    /// <summary>Each event of the observable with the reactive value's value at that moment.</summary>
    public static IObservable<C> zip<A, B, C>(this IObservable<A> o, IRxVal<B> rx, Func<A, B, C> mapper) =>
      o.map(a => mapper(a, rx.value));

    /// <summary>The events of the observables that <paramref name="mapper"/> gives for each event, from then on.</summary>
    public static IObservable<B> flatMap<A, B>(this IObservable<A> o, Func<A, IObservable<B>> mapper) =>
      new AnonymousObservable<B>((tracker, onEvent) => {
        var inner = new List<ISubscription>();
        var outer = o.subscribe(NoOpDisposableTracker.instance, a => inner.Add(mapper(a).subscribe(NoOpDisposableTracker.instance, onEvent)));
        var subscription = new Subscription(() => {
          outer.unsubscribe();
          foreach (var s in inner) s.unsubscribe();
        });
        tracker.track(subscription);
        return subscription;
      });

    /// <summary>The events of the observable that <paramref name="mapper"/> gives for the future's value, once it completes.</summary>
    public static IObservable<B> flatMap<A, B>(this Future<A> future, Func<A, IObservable<B>> mapper) =>
      new AnonymousObservable<B>((tracker, onEvent) => {
        var inner = Subscription.empty;
        var waiting = future.onCompleteCancellable(a => inner = mapper(a).subscribe(NoOpDisposableTracker.instance, onEvent));
        var subscription = new Subscription(() => {
          waiting.unsubscribe();
          inner.unsubscribe();
        });
        tracker.track(subscription);
        return subscription;
      });

    /// <summary>The events that <paramref name="collector"/> turns into Some, as their values.</summary>
    public static IObservable<B> collect<A, B>(this IObservable<A> o, Func<A, Option<B>> collector) =>
      new AnonymousObservable<B>((tracker, onEvent) => o.subscribe(tracker, a => {
        foreach (var b in collector(a)) onEvent(b);
      }));

    public static IObservable<Unit> discardValue<A>(this IObservable<A> o) => o.map(_ => F.unit);

    public static IObservable<A> joinAll<A>(this IObservable<A> o, IEnumerable<IObservable<A>> others) =>
      new[] { o }.Concat(others).joinAll();

    /// <summary>An event, then none until <paramref name="duration"/> (unscaled time) has passed since it.</summary>
    public static IObservable<A> onceEvery<A>(this IObservable<A> o, Data.Duration duration) =>
      new AnonymousObservable<A>((tracker, onEvent) => {
        var nextAllowed = float.MinValue;
        return o.subscribe(tracker, a => {
          var now = UnityEngine.Time.unscaledTime;
          if (now < nextAllowed) return;
          nextAllowed = now + duration.seconds;
          onEvent(a);
        });
      });

    public static IObservable<A> filter<A>(this IObservable<A> o, Func<A, bool> predicate) =>
      new AnonymousObservable<A>((tracker, onEvent) => o.subscribe(tracker, a => { if (predicate(a)) onEvent(a); }));

    public static IObservable<B> map<A, B>(this IObservable<A> o, Func<A, B> mapper) =>
      new AnonymousObservable<B>((tracker, onEvent) => o.subscribe(tracker, a => onEvent(mapper(a))));

    /// <summary>subscribe with the library's own action delegate.</summary>
    public static ISubscription subscribe<A>(this IObservable<A> o, IDisposableTracker tracker, Act<A> onEvent) =>
      o.subscribe(tracker, a => onEvent(a));

    /// <summary>The events of both observables.</summary>
    public static IObservable<A> join<A>(this IObservable<A> o, IObservable<A> other) =>
      new[] { o, other }.joinAll();

    public static IObservable<A> joinAll<A>(this IEnumerable<IObservable<A>> observables) =>
      new AnonymousObservable<A>((tracker, onEvent) => {
        var subscriptions = new List<ISubscription>();
        foreach (var o in observables) subscriptions.Add(o.subscribe(NoOpDisposableTracker.instance, onEvent));
        var joined = new Subscription(() => { foreach (var s in subscriptions) s.unsubscribe(); });
        tracker.track(joined);
        return joined;
      });

    /// <summary>A value that starts as <paramref name="initial"/> and then holds the last event. It listens from now
    /// on, as it must not miss an event.</summary>
    public static IRxVal<A> toRxVal<A>(this IObservable<A> o, A initial) => o.toRxVal(initial, a => a);

    public static IRxVal<B> toRxVal<A, B>(this IObservable<A> o, B initial, Func<A, B> mapper) {
      var rx = RxRef.a(initial);
      o.subscribe(NoOpDisposableTracker.instance, a => rx.value = mapper(a));
      return rx;
    }

    /// <summary>Completes with the first event.</summary>
    public static Future<A> toFuture<A>(this IObservable<A> o) =>
      Future.a<A>(p => o.subscribeForOneEvent(NoOpDisposableTracker.instance, a => p.complete(a)));

    /// <summary>Completes with <paramref name="value"/> on the first event.</summary>
    public static Future<B> toFuture<A, B>(this IObservable<A> o, B value) => o.map(_ => value).toFuture();

    /// <summary>Calls onEvent for the first event only, then unsubscribes.</summary>
    public static ISubscription subscribeForOneEvent<A>(this IObservable<A> o, IDisposableTracker tracker, Action<A> onEvent) {
      var fired = false;
      ISubscription subscription = null;
      subscription = o.subscribe(tracker, a => {
        if (fired) return;
        fired = true;
        subscription?.unsubscribe();
        onEvent(a);
      });
      if (fired) subscription.unsubscribe();
      return subscription;
    }
  }
}

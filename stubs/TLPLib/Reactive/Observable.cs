// Replacement of the library's reactive streams: observables that push events to their subscribers.
using System;
using System.Collections.Generic;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;

namespace com.beltelor.TLPLib.Reactive {
  public interface IRxObservable<out A> {
    ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent);
  }

  /// <summary>An observable that pushes what it is given to its subscribers, in subscription order.</summary>
  public class Subject<A> : IRxObservable<A> {
    readonly List<(Action<A> onEvent, ISubscription subscription)> subscribers = new List<(Action<A>, ISubscription)>();

    public virtual ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent) {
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

  sealed class AnonymousObservable<A> : IRxObservable<A> {
    readonly Func<IDisposableTracker, Action<A>, ISubscription> subscribeFn;
    public AnonymousObservable(Func<IDisposableTracker, Action<A>, ISubscription> subscribeFn) { this.subscribeFn = subscribeFn; }
    public ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent) => subscribeFn(tracker, onEvent);
  }

  public static class ObservableOps {
    public static IRxObservable<A> filter<A>(this IRxObservable<A> o, Func<A, bool> predicate) =>
      new AnonymousObservable<A>((tracker, onEvent) => o.subscribe(tracker, a => { if (predicate(a)) onEvent(a); }));

    public static IRxObservable<B> map<A, B>(this IRxObservable<A> o, Func<A, B> mapper) =>
      new AnonymousObservable<B>((tracker, onEvent) => o.subscribe(tracker, a => onEvent(mapper(a))));

    /// <summary>The events of both observables.</summary>
    public static IRxObservable<A> join<A>(this IRxObservable<A> o, IRxObservable<A> other) =>
      new[] { o, other }.joinAll();

    public static IRxObservable<A> joinAll<A>(this IEnumerable<IRxObservable<A>> observables) =>
      new AnonymousObservable<A>((tracker, onEvent) => {
        var subscriptions = new List<ISubscription>();
        foreach (var o in observables) subscriptions.Add(o.subscribe(NoOpDisposableTracker.instance, onEvent));
        var joined = new Subscription(() => { foreach (var s in subscriptions) s.unsubscribe(); });
        tracker.track(joined);
        return joined;
      });

    /// <summary>A value that starts as <paramref name="initial"/> and then holds the last event. It listens from now
    /// on, as it must not miss an event.</summary>
    public static IRxVal<A> toRxVal<A>(this IRxObservable<A> o, A initial) => o.toRxVal(initial, a => a);

    public static IRxVal<B> toRxVal<A, B>(this IRxObservable<A> o, B initial, Func<A, B> mapper) {
      var rx = RxRef.a(initial);
      o.subscribe(NoOpDisposableTracker.instance, a => rx.value = mapper(a));
      return rx;
    }

    /// <summary>Completes with the first event.</summary>
    public static Future<A> toFuture<A>(this IRxObservable<A> o) =>
      Future.a<A>(p => o.subscribeForOneEvent(NoOpDisposableTracker.instance, a => p.complete(a)));

    /// <summary>Completes with <paramref name="value"/> on the first event.</summary>
    public static Future<B> toFuture<A, B>(this IRxObservable<A> o, B value) => o.map(_ => value).toFuture();

    /// <summary>Calls onEvent for the first event only, then unsubscribes.</summary>
    public static ISubscription subscribeForOneEvent<A>(this IRxObservable<A> o, IDisposableTracker tracker, Action<A> onEvent) {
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

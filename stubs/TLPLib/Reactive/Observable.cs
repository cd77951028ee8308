// Replacement of the library's reactive streams: observables that push events to their subscribers.
using System;
using System.Collections.Generic;
using com.beltelor.TLPLib.dispose;

namespace com.beltelor.TLPLib.Reactive {
  public interface IRxObservable<out A> {
    ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent);
  }

  /// <summary>The base of the library's observables.</summary>
  public abstract class Observable<A> : IRxObservable<A> {
    public abstract ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent);
  }

  /// <summary>An observable that pushes what it is given to its subscribers, in subscription order.</summary>
  public class Subject<A> : Observable<A> {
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

  sealed class AnonymousObservable<A> : IRxObservable<A> {
    readonly Func<IDisposableTracker, Action<A>, ISubscription> subscribeFn;
    public AnonymousObservable(Func<IDisposableTracker, Action<A>, ISubscription> subscribeFn) { this.subscribeFn = subscribeFn; }
    public ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent) => subscribeFn(tracker, onEvent);
  }

  public static class ObservableOps {
    public static IRxObservable<A> filter<A>(this IRxObservable<A> o, Func<A, bool> predicate) =>
      new AnonymousObservable<A>((tracker, onEvent) => o.subscribe(tracker, a => { if (predicate(a)) onEvent(a); }));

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

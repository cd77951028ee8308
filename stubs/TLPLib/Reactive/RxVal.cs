// Replacement of the library's RxVal: constant reactive values, and the values derived from others (map, flatMap,
// zip, ...). A derived value follows its sources only while something is subscribed to it; unwatched, it computes
// its value from the sources when read.
using System;
using System.Collections.Generic;
using com.beltelor.TLPLib.dispose;

namespace com.beltelor.TLPLib.Reactive {
  public static class RxVal {
    /// <summary>A value that never changes.</summary>
    public static IRxVal<A> cached<A>(A value) => new ConstRxVal<A>(value);
    public static IRxVal<A> a<A>(A value) => new ConstRxVal<A>(value);
  }

  sealed class ConstRxVal<A> : IRxVal<A> {
    public A value { get; }
    public ConstRxVal(A value) { this.value = value; }

    public ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent) {
      onEvent(value);
      return Subscription.empty;
    }

    public override string ToString() => $"RxVal({value})";
  }

  /// <summary>
  /// A value computed from other reactive values. <c>connect</c> subscribes to the sources and reports each new
  /// value (the current one at once); it runs when the first subscriber comes and is undone when the last one goes.
  /// </summary>
  sealed class DerivedRxVal<A> : IRxVal<A> {
    readonly Func<A> compute;
    readonly Func<Action<A>, ISubscription> connect;
    readonly Subject<A> changes = new Subject<A>();
    int subscribers;
    ISubscription sources;
    A current;
    bool hasCurrent;

    public DerivedRxVal(Func<A> compute, Func<Action<A>, ISubscription> connect) {
      this.compute = compute;
      this.connect = connect;
    }

    public A value => sources != null && hasCurrent ? current : compute();

    public ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent) {
      if (subscribers++ == 0) {
        hasCurrent = false;
        sources = connect(a => {
          if (hasCurrent && EqualityComparer<A>.Default.Equals(current, a)) return;
          current = a;
          hasCurrent = true;
          changes.push(a);
        });
      }
      var inner = changes.subscribe(NoOpDisposableTracker.instance, onEvent);
      var subscription = new Subscription(() => {
        inner.unsubscribe();
        if (--subscribers == 0) {
          var s = sources;
          sources = null;
          s.unsubscribe();
        }
      });
      tracker.track(subscription);
      onEvent(hasCurrent ? current : compute());
      return subscription;
    }

    public override string ToString() => $"RxVal({value})";
  }
}

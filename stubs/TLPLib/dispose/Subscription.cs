// Replacement of the library's subscriptions and disposable trackers.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.dispose {
  public interface ISubscription : IDisposable {
    bool isSubscribed { get; }
    /// <summary>Returns whether this call ended the subscription.</summary>
    bool unsubscribe();
  }

  public sealed class Subscription : ISubscription {
    public static readonly ISubscription empty = new Subscription(() => { }, subscribed: false);

    Action onUnsubscribe;
    public bool isSubscribed { get; private set; }

    public Subscription(Action onUnsubscribe) : this(onUnsubscribe, true) { }
    Subscription(Action onUnsubscribe, bool subscribed) {
      this.onUnsubscribe = onUnsubscribe;
      isSubscribed = subscribed;
    }

    public bool unsubscribe() {
      if (!isSubscribed) return false;
      isSubscribed = false;
      var action = onUnsubscribe;
      onUnsubscribe = null;
      action();
      return true;
    }

    public void Dispose() => unsubscribe();
  }

  public interface IDisposableTracker : IDisposable {
    void track(IDisposable disposable);
  }

  /// <summary>Keeps what it is given until disposed.</summary>
  public sealed class DisposableTracker : IDisposableTracker, IDisposable {
    readonly List<IDisposable> list = new List<IDisposable>();
    public void track(IDisposable disposable) => list.Add(disposable);
    public void Dispose() {
      var items = list.ToArray();
      list.Clear();
      foreach (var d in items) d.Dispose();
    }
  }

  /// <summary>Tracks nothing: what is subscribed through it lives until it is unsubscribed by hand.</summary>
  public sealed class NoOpDisposableTracker : IDisposableTracker {
    public static readonly NoOpDisposableTracker instance = new NoOpDisposableTracker();
    NoOpDisposableTracker() { }
    public void track(IDisposable disposable) { }
    public void Dispose() { }
  }
}

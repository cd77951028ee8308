// Replacement of the library's ActiveInstanceTracker: the instances of a script that are enabled now. Scripts
// report themselves from OnEnable/OnDisable; a watcher is told of those enabled already and of every later change.
using System;
using System.Collections.Generic;
using com.beltelor.TLPLib.dispose;

namespace com.beltelor.TLPLib.Data {
  public class ActiveInstanceTracker<A> {
    readonly List<A> active = new List<A>();
    readonly List<(Action<A> onEnabled, Action<A> onDisabled)> watchers = new List<(Action<A>, Action<A>)>();

    /// <summary>The instances enabled now (the tracker's own list: read it, do not keep it).</summary>
    public IReadOnlyList<A> __unsafe__active => active;

    public void onEnable(A a) {
      if (active.Contains(a)) return;
      active.Add(a);
      foreach (var w in watchers.ToArray()) w.onEnabled(a);
    }

    public void onDisable(A a) {
      if (!active.Remove(a)) return;
      foreach (var w in watchers.ToArray()) w.onDisabled?.Invoke(a);
    }

    /// <summary>Calls <paramref name="onEnabled"/> for each instance enabled now and then for each one enabled
    /// later, <paramref name="onDisabled"/> for each one disabled, until the tracker disposes the watch.</summary>
    public void track(IDisposableTracker tracker, Action<A> onEnabled, Action<A> onDisabled = null) {
      var watcher = (onEnabled, onDisabled);
      watchers.Add(watcher);
      tracker.track(new Subscription(() => watchers.Remove(watcher)));
      foreach (var a in active.ToArray()) onEnabled(a);
    }
  }
}

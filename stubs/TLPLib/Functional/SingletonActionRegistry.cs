// Replacement of the library's SingletonActionRegistry: one action per lazy value, run with the value once it is
// computed (at once when it already is). Registering another action for a value still being waited on replaces the
// earlier one, so only the latest runs.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Functional {
  public class SingletonActionRegistry<A> {
    readonly Dictionary<LazyVal<A>, Action<A>> pending = new Dictionary<LazyVal<A>, Action<A>>();

    public Action<A> this[LazyVal<A> lazy] {
      set {
        if (lazy.isCompleted) {
          value(lazy.strict);
          return;
        }
        var waiting = pending.ContainsKey(lazy);
        pending[lazy] = value;
        if (!waiting) lazy.onComplete(a => {
          if (pending.TryGetValue(lazy, out var action)) {
            pending.Remove(lazy);
            action(a);
          }
        });
      }
    }
  }
}

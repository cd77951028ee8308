// Replacement of the library's SingletonActionRegistry: how the game says what to do with a lazy value (this button,
// shown so): the action runs with the value, computed when it is not yet.
using System;

namespace com.beltelor.TLPLib.Functional {
  public class SingletonActionRegistry<A> {
    public Action<A> this[LazyVal<A> lazy] {
      set => value(lazy.strict);
    }
  }
}

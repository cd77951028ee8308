// Replacement of the library's LazyVal: a value computed on its first read and kept (covariant, as a lazy value
// of a type is one of any of its base types).
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Functional {
  public interface LazyVal<out A> {
    bool isCompleted { get; }
    A strict { get; }
    /// <summary>A lazy value computed from this one when it is first read.</summary>
    LazyVal<B> lazyMap<B>(Func<A, B> mapper);
    /// <summary>Runs the action with the value once it is computed (at once when it is already); it does not compute it.</summary>
    void onComplete(Action<A> action);
  }

  public sealed class LazyValImpl<A> : LazyVal<A> {
    Func<A> get;
    A _value;
    List<Action<A>> listeners;

    public LazyValImpl(Func<A> get) { this.get = get; }

    public bool isCompleted => get == null;

    public A strict {
      get {
        if (get != null) {
          _value = get();
          get = null;
          var toCall = listeners;
          listeners = null;
          if (toCall != null) foreach (var listener in toCall) listener(_value);
        }
        return _value;
      }
    }

    public void onComplete(Action<A> action) {
      if (isCompleted) action(_value);
      else (listeners ?? (listeners = new List<Action<A>>())).Add(action);
    }

    public LazyVal<B> lazyMap<B>(Func<A, B> mapper) => new LazyValImpl<B>(() => mapper(strict));

    public override string ToString() => isCompleted ? $"LazyVal({_value})" : "LazyVal(<not computed>)";
  }
}

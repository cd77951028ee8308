// Replacement of the library's LazyVal: a value computed on its first read and kept (covariant, as a lazy value
// of a type is one of any of its base types). Actions given to onComplete run once it is computed (at once when it
// is already). A projection is computed with the value it is made from.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Functional {
  public interface LazyVal<out A> {
    bool isCompleted { get; }
    A strict { get; }
    /// <summary>A lazy value computed from this one when it is first read.</summary>
    LazyVal<B> lazyMap<B>(Func<A, B> mapper);
    /// <summary>A lazy value computed from this one, at the latest when this one is.</summary>
    LazyVal<B> project<B>(Func<A, B> mapper);
    /// <summary>Runs the action with the value once it is computed (at once when it is already); it does not compute it.</summary>
    void onComplete(Action<A> action);
  }

  public sealed class LazyValImpl<A> : LazyVal<A> {
    Func<A> get;
    A _value;
    bool computing;
    List<Action<A>> onCompleted;

    public LazyValImpl(Func<A> get) { this.get = get; }

    public bool isCompleted => get == null && !computing;

    public A strict {
      get {
        if (get != null) {
          var compute = get;
          get = null;
          computing = true;
          try { _value = compute(); }
          catch {
            get = compute;
            throw;
          }
          finally { computing = false; }
          var actions = onCompleted;
          onCompleted = null;
          if (actions != null) foreach (var action in actions) action(_value);
        }
        return _value;
      }
    }

    public void onComplete(Action<A> action) {
      if (isCompleted) action(_value);
      else (onCompleted ?? (onCompleted = new List<Action<A>>())).Add(action);
    }

    public LazyVal<B> lazyMap<B>(Func<A, B> mapper) => new LazyValImpl<B>(() => mapper(strict));

    public LazyVal<B> project<B>(Func<A, B> mapper) {
      var projected = lazyMap(mapper);
      onComplete(_ => { var __ = projected.strict; });
      return projected;
    }

    public override string ToString() => isCompleted ? $"LazyVal({_value})" : "LazyVal(<not computed>)";
  }
}

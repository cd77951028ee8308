// Replacement of the library's LazyVal: a value computed on its first read and kept. Actions given to onComplete run
// once it is computed (at once when it is already). A projection is computed with the value it is made from.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Functional {
  public sealed class LazyVal<A> {
    Func<A> get;
    A _value;
    bool computing;
    List<Action<A>> onCompleted;

    public LazyVal(Func<A> get) { this.get = get; }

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

    /// <summary>A lazy value computed from this one when it is first read.</summary>
    public LazyVal<B> lazyMap<B>(Func<A, B> mapper) => new LazyVal<B>(() => mapper(strict));

    /// <summary>A lazy value computed from this one, at the latest when this one is.</summary>
    public LazyVal<B> project<B>(Func<A, B> mapper) {
      var projected = lazyMap(mapper);
      onComplete(_ => { var __ = projected.strict; });
      return projected;
    }

    public override string ToString() => isCompleted ? $"LazyVal({_value})" : "LazyVal(<not computed>)";
  }

  public static class LazyValExts {
    /// <summary>The value once it is computed, else null (it is not computed by asking).</summary>
    public static A getOrNull<A>(this LazyVal<A> lazy) where A : class => lazy.isCompleted ? lazy.strict : null;

    /// <summary>The same lazy value, seen as one of a base type.</summary>
    public static LazyVal<B> upcast<A, B>(this LazyVal<A> lazy) where A : B => lazy.project(a => (B) a);
  }
}

// Replacement of the library's LazyVal: a value computed on its first read and kept (covariant, as a lazy value
// of a type is one of any of its base types).
using System;

namespace com.beltelor.TLPLib.Functional {
  public interface LazyVal<out A> {
    bool isCompleted { get; }
    A strict { get; }
    /// <summary>A lazy value computed from this one when it is first read.</summary>
    LazyVal<B> lazyMap<B>(Func<A, B> mapper);
    /// <summary>Runs the action with the value when it is computed (at once if it is already); it does not compute it.</summary>
    void onComputed(Action<A> action);
  }

  public sealed class LazyValImpl<A> : LazyVal<A> {
    Func<A> get;
    A _value;
    Action<A> whenComputed;

    public LazyValImpl(Func<A> get) { this.get = get; }

    public bool isCompleted => get == null;

    public A strict {
      get {
        if (get != null) {
          _value = get();
          get = null;
          var actions = whenComputed;
          whenComputed = null;
          actions?.Invoke(_value);
        }
        return _value;
      }
    }

    public void onComputed(Action<A> action) {
      if (isCompleted) action(_value);
      else whenComputed += action;
    }

    public LazyVal<B> lazyMap<B>(Func<A, B> mapper) => new LazyValImpl<B>(() => mapper(strict));

    public override string ToString() => isCompleted ? $"LazyVal({_value})" : "LazyVal(<not computed>)";
  }

  public static class LazyValExts {
    /// <summary>Completes with the value when it is computed (at once if it is already); it does not compute it.</summary>
    public static Concurrent.Future<A> asFuture<A>(this LazyVal<A> lazy) => Concurrent.Future.a<A>(p => lazy.onComputed(p.complete));
  }
}

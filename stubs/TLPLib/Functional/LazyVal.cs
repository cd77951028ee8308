// Replacement of the library's LazyVal: a value computed on its first read and kept.
using System;

namespace com.beltelor.TLPLib.Functional {
  public sealed class LazyVal<A> {
    Func<A> get;
    A _value;
    Concurrent.Promise<A> computed;
    Concurrent.Future<A> _asFuture;

    public LazyVal(Func<A> get) { this.get = get; }

    public bool isCompleted => get == null;

    public A strict {
      get {
        if (get != null) {
          _value = get();
          get = null;
          computed?.complete(_value);
        }
        return _value;
      }
    }

    /// <summary>Completes with the value when it is computed (at once if it is already); it does not compute it.</summary>
    public Concurrent.Future<A> asFuture() {
      if (isCompleted) return Concurrent.Future.successful(_value);
      return _asFuture ?? (_asFuture = Concurrent.Future<A>.async(out computed));
    }

    /// <summary>A lazy value computed from this one when it is first read.</summary>
    public LazyVal<B> lazyMap<B>(Func<A, B> mapper) => new LazyVal<B>(() => mapper(strict));

    public override string ToString() => isCompleted ? $"LazyVal({_value})" : "LazyVal(<not computed>)";
  }
}

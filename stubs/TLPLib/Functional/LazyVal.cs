// Replacement of the library's LazyVal: a value computed on its first read and kept.
using System;

namespace com.beltelor.TLPLib.Functional {
  public sealed class LazyVal<A> {
    Func<A> get;
    A _value;

    public LazyVal(Func<A> get) { this.get = get; }

    public bool isCompleted => get == null;

    public A strict {
      get {
        if (get != null) {
          _value = get();
          get = null;
        }
        return _value;
      }
    }

    /// <summary>A lazy value computed from this one when it is first read.</summary>
    public LazyVal<B> lazyMap<B>(Func<A, B> mapper) => new LazyVal<B>(() => mapper(strict));

    public override string ToString() => isCompleted ? $"LazyVal({_value})" : "LazyVal(<not computed>)";
  }
}

// Replacement of the library's LazyVal: a value computed on its first read and kept (covariant, as a lazy value
// of a type is one of any of its base types).
using System;

namespace com.beltelor.TLPLib.Functional {
  public interface LazyVal<out A> {
    bool isCompleted { get; }
    A strict { get; }
    /// <summary>A lazy value computed from this one when it is first read.</summary>
    LazyVal<B> lazyMap<B>(Func<A, B> mapper);
  }

  public sealed class LazyValImpl<A> : LazyVal<A> {
    Func<A> get;
    A _value;

    public LazyValImpl(Func<A> get) { this.get = get; }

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

    public LazyVal<B> lazyMap<B>(Func<A, B> mapper) => new LazyValImpl<B>(() => mapper(strict));

    public override string ToString() => isCompleted ? $"LazyVal({_value})" : "LazyVal(<not computed>)";
  }
}

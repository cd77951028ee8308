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

    public override string ToString() => isCompleted ? $"LazyVal({_value})" : "LazyVal(<not computed>)";
  }
}

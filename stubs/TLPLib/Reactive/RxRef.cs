// Replacement of the library's reactive values: a value that tells its subscribers when it changes; a new
// subscriber gets the current value at once.
using System;
using System.Collections.Generic;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;

namespace com.beltelor.TLPLib.Reactive {
  public interface IRxVal<out A> : IObservable<A>, Val<A> { }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public static class RxRef {
    public static RxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  public sealed class RxRef<A> : IRxRef<A> {
    readonly Subject<A> changes = new Subject<A>();
    A _value;

    public RxRef(A value) { _value = value; }

    public A value {
      get => _value;
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        changes.push(value);
      }
    }

    public ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent) {
      var subscription = changes.subscribe(tracker, onEvent);
      onEvent(_value);
      return subscription;
    }

    public override string ToString() => $"RxRef({_value})";
  }
}

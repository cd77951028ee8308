// Replacement of the library's UnityRef: a reference to an engine object held until disposed, after which the
// object is no longer kept (reading it then fails).
using System;

namespace com.beltelor.TLPLib.Data {
  public sealed class UnityRef<A> : IDisposable where A : UnityEngine.Object {
    A _reference;

    public UnityRef(A reference) { _reference = reference; }

    public A reference =>
      _reference ?? throw new ObjectDisposedException($"{nameof(UnityRef<A>)}<{typeof(A).Name}>");

    public void Dispose() => _reference = null;

    public override string ToString() => $"{nameof(UnityRef<A>)}({_reference})";
  }

  public static class UnityRef {
    public static UnityRef<A> a<A>(A reference) where A : UnityEngine.Object => new UnityRef<A>(reference);
  }
}

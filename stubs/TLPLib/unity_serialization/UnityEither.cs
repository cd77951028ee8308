// Replacement of the library's UnityEither: an Either kept by the engine's serializer as a flag and both sides.
// The game declares a concrete [Serializable] subclass per pair of types.
using System;
using AdvancedInspector;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable]
  public abstract class UnityEither<A, B> {
    [SerializeField] bool _isA;
    [SerializeField] A _a;
    [SerializeField] B _b;

    protected UnityEither() { }

    protected UnityEither(Either<A, B> either) {
      _isA = either.isLeft;
      _a = either.__unsafeGetLeft;
      _b = either.__unsafeGetRight;
    }

    /// <summary>How the inspector names the A choice.</summary>
    protected virtual Description isADescription => new Description(typeof(A).Name);

    public bool isA => _isA;
    public Either<A, B> value => _isA ? new Either<A, B>(_a) : new Either<A, B>(_b);
  }
}

// Replacement of the library's UnityOption: an Option kept by the engine's serializer as a flag and a value.
// The game declares a concrete [Serializable] subclass per value type, as the serializer needs.
using System;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable]
  public class UnityOption<A> : Ref<Option<A>> {
    [SerializeField] bool _isSome;
    [SerializeField] A _value;

    public UnityOption() { }

    public UnityOption(Option<A> value) {
      _isSome = value.isSome;
      _value = value.__unsafeGetValue;
    }

    public Option<A> value => _isSome ? F.some(_value) : F.none<A>();
    public A __unsafeGetValue => _value;
    public bool isSome => _isSome;
    public bool isNone => !_isSome;

    /// <summary>As a reference, the option can also be set (validation mends a serialized value this way).</summary>
    Option<A> Ref<Option<A>>.value {
      get => value;
      set {
        _isSome = value.isSome;
        _value = value.__unsafeGetValue;
      }
    }

    public static implicit operator Option<A>(UnityOption<A> option) => option.value;

    public override string ToString() => value.ToString();
  }
}

// Replacement of the library's serializable Option of uint.
using System;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable]
  public class UnityOptionUInt : UnityOption<uint> {
    public UnityOptionUInt() { }
    public UnityOptionUInt(Option<uint> value) : base(value) { }
  }
}

// Replacement of the library's serializable Option of uint[].
using System;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable] public class UnityOptionUIntArray : UnityOption<uint[]> { }
}

// Replacement of the library's serializable Option of float.
using System;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable] public class UnityOptionFloat : UnityOption<float> { }
}

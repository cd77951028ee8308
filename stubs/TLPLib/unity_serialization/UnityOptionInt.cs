// Replacement of the library's serializable Option of int.
using System;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable] public class UnityOptionInt : UnityOption<int> { }
}

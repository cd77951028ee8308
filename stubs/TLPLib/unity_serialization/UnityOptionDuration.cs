// Replacement of the library's serializable Option of Duration.
using System;
using com.beltelor.TLPLib.Data;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable] public class UnityOptionDuration : UnityOption<Duration> { }
}

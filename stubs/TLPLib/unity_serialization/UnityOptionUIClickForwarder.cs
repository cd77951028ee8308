// Replacement of the library's serializable Option of UIClickForwarder.
using System;
using com.beltelor.TLPLib.Components;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable] public class UnityOptionUIClickForwarder : UnityOption<UIClickForwarder> { }
}

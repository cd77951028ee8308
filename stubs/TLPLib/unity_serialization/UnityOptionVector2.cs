// Replacement of the library's serializable Option of Vector2.
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable] public class UnityOptionVector2 : UnityOption<Vector2> { }
}

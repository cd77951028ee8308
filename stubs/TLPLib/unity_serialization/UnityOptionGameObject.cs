// Replacement of the library's serializable Option of GameObject.
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable] public class UnityOptionGameObject : UnityOption<GameObject> { }
}

/*
 * Serializable optional wrapper that lets a BeltarixItems block be left unset in the inspector.
 */
using System;
using JetBrains.Annotations;

namespace Assets.Code.Screens.Bindings {
    [Serializable]
    public class UnityOptionBeltarixItems : com.beltelor.TLPLib.unity_serialization.UnityOption<BeltarixItems> {}
}

/*
 * Points at the portal object of a level's finish; the UnityOption wrapper lets a level leave its
 * finish unset.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  [Serializable] public class UnityOptionMinecraftFinishBinding : UnityOption<MinecraftFinishBinding> { }
  
  public class MinecraftFinishBinding : MonoBehaviour {
    [SerializeField, NotNull]
    GameObject _portal;

    public GameObject portal => _portal;
  }
}

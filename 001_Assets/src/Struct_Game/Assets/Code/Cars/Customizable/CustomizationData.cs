/*
 * Serializable holder for the customization prefabs asset, plus a concrete optional wrapper so the
 * inspector can store it as present or absent.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  [Serializable]
  public class CustomizationData {
    [SerializeField, NotNull] CarCustomizationPrefabs _customizationPrefabs;
    public CarCustomizationPrefabs customizationPrefabs => _customizationPrefabs;
  }

  [Serializable]
  public class UnityOptionCustomizationData : UnityOption<CustomizationData> { }
}

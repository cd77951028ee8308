#region

using System;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.validations;
using UnityEngine;

#endregion

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// Customizable color info.
/// </summary>
public abstract class ColorData : ScriptableObject {
  [SerializeField, NonEmpty, UniqueGuid, HideInInspector]
  private byte[] _guid;
  
  [UsedImplicitly, AdvancedInspector.Inspect]
  public System.Guid guid => new System.Guid(_guid);
  
  public ulong guidAsULong => _guid.guidAsULong();

  /// <summary>
  /// Instantly changes color of all sprites in the sprites parameter.
  /// </summary>
  /// <param name="sprites">This data will be applied to this sprites.</param>
  /// <param name="materialFactory"></param>
  public abstract void applyTo(CarPartSpritesBase sprites, ICarMaterialFactory materialFactory);

  [SerializeField] private float _coinPriceMultiplier = 1f;

  public float coinPriceMultiplier => _coinPriceMultiplier;
}

[Serializable] public class UnityOptionColorData : UnityOption<ColorData> {
  public UnityOptionColorData(Option<ColorData> value) : base(value) { }
}
}

/*
 * Declares serializable optional wrappers for Ferr2D terrain materials, customization background
 * data and garage backgrounds. Also declares the background data itself: an optional garage
 * background plus a flag for showing the customization shadow. CustomizationBackgroundData
 * compares by value, and its equality, hashing and == and != operators all use those two fields.
 */
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.Functional;
using Assets.Code.Screens.CarCustomization;
using UnityEngine.Serialization;
using JetBrains.Annotations;
using System;
using UnityEngine;

namespace Assets.Code {

  [Serializable] public class UnityOptionFerr2DTerrainMaterial : UnityOption<Ferr2DT_TerrainMaterial> {
    /// <summary>
    /// Parameterless constructor allows creating an empty wrapper; the other wraps a given Option.
    /// </summary>
    public UnityOptionFerr2DTerrainMaterial() { }
    public UnityOptionFerr2DTerrainMaterial(Option<Ferr2DT_TerrainMaterial> value) : base(value) { }
  }

  [Serializable]
  public class UnityOptionCustomizationBackgroundData : UnityOption<CustomizationBackgroundData> {
    public UnityOptionCustomizationBackgroundData(Option<CustomizationBackgroundData> value) : base(value) { }
  }



  [Serializable]
  public class UnityOptionGarageBackground : UnityOption<CarCustomizationGarageBinding> {
    public UnityOptionGarageBackground(Option<CarCustomizationGarageBinding> value) : base(value) { }
  }

  [Serializable]
  public class CustomizationBackgroundData : IEquatable<CustomizationBackgroundData> {
    [NotNull, SerializeField] UnityOptionGarageBackground _customizationScreenBackground;
    [SerializeField] bool _showCustomizationShadow = true;


    public CustomizationBackgroundData(UnityOptionGarageBackground _customizationScreenBackground, bool _showCustomizationShadow) {
      this._customizationScreenBackground = _customizationScreenBackground;
      this._showCustomizationShadow = _showCustomizationShadow;
    }

    public override string ToString() =>
      $"CustomizationBackgroundData(_customizationScreenBackground: {_customizationScreenBackground}, _showCustomizationShadow: {_showCustomizationShadow})";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // A null background contributes 0. Starting from 0, the result is the background hash ×
        // 397, XOR the shadow flag's hash.
        hashCode = (hashCode * 397) ^ (_customizationScreenBackground == null ? 0 : _customizationScreenBackground.GetHashCode());
        hashCode = (hashCode * 397) ^ _showCustomizationShadow.GetHashCode();
        return hashCode;
      }
    }

    /// <summary>
    /// Both other and this object's background field must be non-null, since both are dereferenced
    /// here.
    /// </summary>
    public bool Equals(CustomizationBackgroundData other) =>
      _customizationScreenBackground.Equals(other._customizationScreenBackground) &&
      _showCustomizationShadow.Equals(other._showCustomizationShadow);
    
    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // Objects of any other type compare unequal; matching types go to the typed Equals.
      return obj is CustomizationBackgroundData && Equals((CustomizationBackgroundData)obj);
    }

    /// <summary>
    /// Static object.Equals returns true for two nulls and false for exactly one null before it
    /// calls the overridden Equals.
    /// </summary>
    public static bool operator ==(CustomizationBackgroundData left, CustomizationBackgroundData right) =>
      Equals(left, right);

    public static bool operator !=(CustomizationBackgroundData left, CustomizationBackgroundData right) =>
      !Equals(left, right);

    public UnityOptionGarageBackground customizationScreenBackground => _customizationScreenBackground;
    public bool showCustomizationShadow => _showCustomizationShadow;
  }
}

/*
 * Car part type for accessories with a weapon flag; the editor validation hook clears the
 * inherited removable flag whenever the weapon flag is set.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

#pragma warning disable 67

namespace Assets.Code.Cars.Customizable {
  public sealed class AccessoryType : RemovableCarPartType, IMB_OnValidate {
    [SerializeField, AdvancedInspector.Help(AdvancedInspector.HelpType.Information, "Weapons can't be removable.")]
    bool _isWeapon;

    public void OnValidate() {
      if (_isWeapon) _removable = false;
    }

    public bool isWeapon => _isWeapon;
  }
}

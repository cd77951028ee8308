/*
 * Lets a serialized field hold one rocket boost button or none.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;

namespace Assets.Code.Screens.PlayUI.Modules {
  /// <summary>
  /// Without this attribute, Unity would not save the option inside a component.
  /// </summary>
  [Serializable]
  public class RocketBoostModuleOption : UnityOption<RocketBoostModule> { }
}

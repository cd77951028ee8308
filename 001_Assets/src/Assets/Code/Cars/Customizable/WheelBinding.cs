using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable{
  /// <summary>
  /// Car wheel customizable part type binding.
  /// </summary>
  public class WheelPartBinding : CarPartBinding {
    [SerializeField, NotNull]
    private WheelType _type;

    public WheelType specificType => _type;
    
    public override CarPartType type => specificType;
  }
}

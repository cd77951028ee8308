/*
 * Defines car part kinds as ScriptableObject assets. Each has a title and a selection tab for the
 * customization screen and an abstract removable flag. Ordered kinds add an unsigned stacking
 * order. RemovableCarPartType makes removability a serialized setting, false by default.
 */
#region

using JetBrains.Annotations;
using UnityEngine;

#endregion

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// Type of car part. For example Wheel.
/// </summary>
public abstract class CarPartType : ScriptableObject {
  [SerializeField, NotNull, AdvancedInspector.Help(AdvancedInspector.HelpType.Information, "Shown on customization screen separators")] 
  private string _partTitle;

  [SerializeField, AdvancedInspector.Help(AdvancedInspector.HelpType.Information, "Which tab type is shown in")] 
  private CarPartSelectionTab _selectionTab = CarPartSelectionTab.Accessories;

  /// <summary>
  /// Each concrete type decides; WheelType always returns false.
  /// </summary>
  public abstract bool removable { get; }

  public string partTitle => _partTitle;
  public CarPartSelectionTab selectionTab => _selectionTab;
}

public abstract class CarPartTypeWithOrder : CarPartType {
  [SerializeField, AdvancedInspector.Help(AdvancedInspector.HelpType.Information, "Defines a part order in a car, higher goes on top of a lower")]
  private uint _partOrderInCar = 0;
  
  public uint partOrderInCar => _partOrderInCar;
}

public class RemovableCarPartType : CarPartTypeWithOrder {
  [SerializeField] protected bool    _removable = false;
  
  public override bool removable => _removable;
}
}

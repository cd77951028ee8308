#region

using UnityEngine;

#endregion

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// ScriptableObject representing double colorable ColorData.
/// </summary>
public sealed class DoubleColorData : ColorData {
  [SerializeField]
  private MaterialColorData _primaryColor;
  
  [SerializeField]
  private MaterialColorData _secondaryColor;

  /// <summary>
  /// Instantly changes color of all sprites in the sprites parameter.
  /// </summary>
  /// <param name="sprites">This data will be applied to this sprites.</param>
  /// <param name="materialFactory"></param>
  public override void applyTo(CarPartSpritesBase sprites, ICarMaterialFactory materialFactory) {
    var primaryMaterial = materialFactory.getMaterial(_primaryColor);
    var secondaryMaterial = materialFactory.getMaterial(_secondaryColor);
    
    foreach (var primary in sprites.primaryColorFragments) primary.material = primaryMaterial;
    foreach (var secondary in sprites.secondaryColorFragments) secondary.material = secondaryMaterial;
    foreach (var spineFragment in sprites.spineFragments) 
      spineFragment.setColors(_primaryColor, _secondaryColor, materialFactory);
  }
  
  public MaterialColorData primaryColor => _primaryColor;

  public MaterialColorData secondaryColor => _secondaryColor;
}
}

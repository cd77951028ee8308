#region

using UnityEngine;

#endregion

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// ScriptableObject representing single colorable ColorData.
/// </summary>
public sealed class SingleColorData : ColorData {
  [SerializeField]
  private MaterialColorData _color;

  /// <summary>
  /// Instantly changes color of all sprites in the sprites parameter.
  /// </summary>
  /// <param name="sprites">This data will be applied to this sprites.</param>
  /// <param name="materialFactory"></param>
  public override void applyTo(CarPartSpritesBase sprites, ICarMaterialFactory materialFactory) {
    var material = materialFactory.getMaterial(_color);
    
    foreach (var spriteRenderer in sprites.primaryColorFragments) spriteRenderer.material = material;
    foreach (var spriteRenderer in sprites.secondaryColorFragments) spriteRenderer.material = material;
    foreach (var spineFragment in sprites.spineFragments) spineFragment.setColors(_color, _color, materialFactory);
  }
  
  public MaterialColorData color => _color;
}
}

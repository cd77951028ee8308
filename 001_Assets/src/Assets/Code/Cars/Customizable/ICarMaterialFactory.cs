using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  /// <summary>
  /// Gives the materials that paint a car's colourable parts: sprites get a material per colour,
  /// spine fragments a copy of the spine material.
  /// </summary>
  public interface ICarMaterialFactory {
    Material spineMaterial { get; }
    Material getMaterial(MaterialColorData colorData);
  }
}

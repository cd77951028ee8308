/*
 * Hands out materials for car parts. Sprite materials use the sprite shader plus a color pair's
 * overlay and multiply values. They are cached in a static dictionary keyed by the color-data
 * instance and shader, so repeat requests share one Material. Each factory instance also creates
 * one spine material lazily.
 */
#region

using System.Collections.Generic;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Extensions;
using UnityEngine;

#endregion

namespace Assets.Code.Cars.Customizable {
public class CarMaterialFactory : ScriptableObject, ICarMaterialFactory {
  [SerializeField, NotNull] private Shader spriteShader;

  [SerializeField, NotNull] private Shader spineShader;

  /// <summary>
  /// Static, so every factory asset shares the same cache, and a material built by one factory is
  /// reused by the others.
  /// </summary>
  private static readonly Dictionary<Tpl<MaterialColorData, Shader>, Material> cache =
    new Dictionary<Tpl<MaterialColorData, Shader>, Material>();

  private readonly LazyVal<Material> _spineMaterial;

  public CarMaterialFactory() {
    // The lambda reads spineShader only when spineMaterial is first read, not during construction.
    _spineMaterial = F.lazy(() => new Material(spineShader));
  }

  [PublicAPI]
  public Material spineMaterial => _spineMaterial.strict;

  public Material getMaterial(MaterialColorData colorData) {
    // Builds the material through createMaterial only on a cache miss; later calls with the same
    // color data return the same Material.
    return cache.getOrUpdate(F.t(colorData, spriteShader), () => createMaterial(spriteShader, colorData));
  }

  public static Material createMaterial(Shader shader, MaterialColorData colorData) {
    var material = new Material(shader);
    // The shader must expose _Color for the overlay and _Color2 for the multiply color.
    material.SetColor("_Color", colorData.overlay);
    material.SetColor("_Color2", colorData.multiply);
    return material;
  }
}
}

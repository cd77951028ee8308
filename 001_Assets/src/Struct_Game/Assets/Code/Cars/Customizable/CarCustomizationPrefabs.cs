/*
 * Holds the customization screen prefab and gives access to the customizable car parts. carParts
 * loads the generated "CustomizableCarParts" asset through partsLoader synchronously, only on its
 * first read, and caches the parts as an immutable array.
 */
using System.Collections.Immutable;
using Assets.Code.Cars.Customizable;
using Assets.Code.Screens.CarCustomization;
using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.ResourceReference;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class CarCustomizationPrefabs : ScriptableObject {
    [SerializeField, NotNull] CarCustomizationScreen _screenPrefab;

    /// <summary>
    /// carParts does not read this array; it gets parts through partsLoader instead.
    /// </summary>
    [NotNull, NonEmpty]
    public CarPartGroup[] parts__onlyInEditor;
    public readonly IAssetLoader<CarPartGroup> partsLoader;
    public readonly LazyVal<ImmutableArray<CarPartBinding>> carParts;

    CarCustomizationPrefabs() {
      partsLoader = new AssetLoader<CarPartGroup>(
        "CustomizableCarParts", "", BuildPaths.GENERATED_RESOURCES_DIR
      );
      carParts = F.lazy(() => partsLoader.loadSync().parts.ToImmutableArray());
    }

    public TagPrefab<CarCustomizationScreen> screenPrefab => _screenPrefab.a();
  }
}

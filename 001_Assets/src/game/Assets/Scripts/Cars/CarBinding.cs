/*
 * Defines a car as a ScriptableObject asset with a title, a unique identifier, sprites and a
 * mini-game flag. It lazily builds an asset loader that looks up the car's assets by the unique
 * identifier, and it reports validation errors for a title or identifier that is empty or needs
 * trimming.
 */
using System.Collections.Generic;
using Assets.Code.Cars.assets;
using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.ResourceReference;
using com.beltelor.TLPLib.validations;
using com.beltelor.TLPLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars
{
  public class CarBinding : ScriptableObject, OnObjectValidate
  {
    [SerializeField, NotNull] private string _title;
    [SerializeField, NotNull, UniqueValue("Car identifier")] private string _uniqueIdentifier;
    [SerializeField, NotNull] private CarSprites _sprites;
    [SerializeField] private bool _supportsMiniGames = true;

    [HideInInspector]
    public readonly LazyVal<IAssetLoader<CarAssetsSO>> assetLoader;

    /// <summary>
    /// The loader is lazy because Unity fills serialized fields after the constructor runs, so
    /// _uniqueIdentifier is only read on first access.
    /// </summary>
    protected CarBinding() {
      assetLoader = F.lazy(() =>
        new AssetLoader<CarAssetsReference>(
          _uniqueIdentifier, "CarAssets", BuildPaths.GENERATED_RESOURCES_DIR / "CarAssets"
        ).map(a => a.reference)
      );
    }

    public bool supportsMiniGames => _supportsMiniGames;
    /// <summary>
    /// Reports at most one error for each of the two fields: either empty, or else needing
    /// trimming.
    /// </summary>
    public IEnumerable<ErrorMsg> onObjectValidate(Object containingComponent) {
      if (_title.isNullOrEmpty()) yield return new ErrorMsg($"{nameof(_title)} is null or empty", this);
      else if (_title.isTrimmable()) yield return new ErrorMsg($"{nameof(_title)} ({_title}) needs trimming!", this);
      if (_uniqueIdentifier.isNullOrEmpty()) yield return new ErrorMsg($"{nameof(_uniqueIdentifier)} is null or empty", this);
      else if (_uniqueIdentifier.isTrimmable()) yield return new ErrorMsg($"{nameof(_uniqueIdentifier)} ({_uniqueIdentifier}) needs trimming!", this);
    }
    public string title => _title;
    public string uniqueIdentifier => _uniqueIdentifier;
    public CarSprites sprites => _sprites;
  }
}

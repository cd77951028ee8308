/*
 * Describes one customizable car part as a ScriptableObject. A serialized GUID identifies the
 * part, its selectable colors come from palettes plus extra colors, and a coin multiplier scales
 * its price. The GUID's string form names the assets that two lazily built loaders fetch: one for
 * the part's sprites and one, when an override is set, for replacement UI sprites. Subclasses
 * supply the part type.
 */
using System;
using System.Linq;
using AdvancedInspector;
using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.ResourceReference;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using System.Collections.Immutable;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Cars.Customizable {
  public abstract class CarPartBinding : ScriptableObject {
    /// <summary>
    /// Rebuilt from the serialized bytes on every read, so a byte array that is not 16 bytes long
    /// makes this throw.
    /// </summary>
    [UsedImplicitly] [Inspect] public Guid guid => new Guid(_guid);
    [SerializeField, HideInInspector] 
    [NotNull, UniqueGuid] private byte[] _guid;
    /// <summary>
    /// Recomputed on each access: palette colors come first in palette order, then the additional
    /// colors, and duplicates are kept.
    /// </summary>
    public ImmutableList<ColorData> allColors =>
      _colorPalettes.SelectMany(a => a.colors.a).Concat(_additionalColors).ToImmutableList();
    [SerializeField, FormerlySerializedAs("_basePriceMultiplier"), Help(HelpType.Info, "Price multiplier when purchasing part with coins")]
    private float _coinPriceMultiplier = 1f;
    [SerializeField, NotNull] private ColorPalette[] _colorPalettes = F.emptyArray<ColorPalette>();
    [SerializeField, NotNull] private ColorData[] _additionalColors = F.emptyArray<ColorData>();

    [SerializeField, NotNull] private UnityOptionUIOverrideData _uiOverride;
    public abstract CarPartType type { get; }

    [Serializable]
    public class UIOverrideData {
      [SerializeField, HideInInspector] private byte[] _guid;
      [Inspect, UsedImplicitly] public Guid guid => new Guid(_guid);
      readonly LazyVal<IAssetLoader<CarPartSpritesUIOverride>> lazyLoader;

      UIOverrideData() {
        // The loader is built on first access of loader, when _guid has been deserialized, not
        // while the object is being constructed.
        lazyLoader = F.lazy(() => {
          try {
            var guid = new Guid(_guid);
            return new AssetLoader<CarPartSpritesUIOverrideReference>(
              guid.ToString(),
              "CarPartsUIOverride",
              BuildPaths.GENERATED_RESOURCES_DIR / "CarPartsUIOverride"
            ).map(_ => _.reference);
          } catch (Exception e) {
            Log.d.error("Error while setting up UIOverrideData loader " + e);
            // Allow in editor for easier debugging
            if (Application.isPlaying) throw;
            // Outside play mode a failed setup yields a null loader, so editor-side callers of
            // loader can receive null.
            return null;
          }
        });
      }

      public IAssetLoader<CarPartSpritesUIOverride> loader => lazyLoader.strict;
    }
    /// <summary>
    /// A non-generic subclass gives the _uiOverride field a concrete type that Unity can serialize.
    /// </summary>
    [Serializable] class UnityOptionUIOverrideData : UnityOption<UIOverrideData> {}
    public Option<UIOverrideData> uiOverride => _uiOverride;

    readonly LazyVal<IAssetLoader<CarPartSprites>> partLoaderLazy;
    public IAssetLoader<CarPartSprites> partLoader => partLoaderLazy.strict;

    protected CarPartBinding() {
      // The part's GUID string is the asset name inside the generated CarParts folder. The loader
      // is deferred because Unity runs this constructor before it deserializes _guid.
      this.partLoaderLazy = F.lazy(() => new AssetLoader<CarPartSpritesReference>(
        guid.ToString(),
        "CarParts",
        BuildPaths.GENERATED_RESOURCES_DIR / "CarParts"
      ).map(_ => _.reference));
    }

    public float coinPriceMultiplier => _coinPriceMultiplier;
  }
}

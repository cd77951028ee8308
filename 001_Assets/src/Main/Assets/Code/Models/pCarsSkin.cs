/*
 * Builds and caches one skin model per car binding. Each model combines a persisted per-car unlock
 * flag with a global unlocked flag, and exposes the parts the car currently uses. When
 * customization data is present, the player's saved part selection sits in a pref stored as part
 * pref keys, and it drives the used parts, falling back to the defaults when nothing is saved.
 * Without that data the defaults are used and updates are ignored. The file also holds a value
 * type for coin rewards.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Init;
using static Assets.Code.Init.ModelsInitPart;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;

namespace Assets.Code.Models {
  public class CarsSkinModel {
    public delegate CarsSkinModel Factory(CarBinding binding);

    public static Factory createFactory(
      Option<CustomizationInitData> customizationData, IRxVal<bool> everythingInGameUnlocked
    ) {
      // The cache is local to each created factory, so asking the same factory twice for an equal
      // binding returns the same model instance, while separate factories build separate models.
      var cache = new Dictionary<CarBinding, CarsSkinModel>();
      return new Factory(binding => cache.getOrUpdate(
        binding,
        () => new CarsSkinModel(binding, customizationData, everythingInGameUnlocked)
      ));
    }

    CarsSkinModel(
      CarBinding binding, Option<CustomizationInitData> customizationData, IRxVal<bool> everythingInGameUnlocked
    ) {
      this.binding = binding;
      // The pref key is the binding's unique identifier prefixed with "car-permanent|", and it
      // defaults to false, so a new car starts locked.
      _isUnlocked = PrefVal.player.boolean("car-permanent|" + binding.uniqueIdentifier, false);
      // The car counts as unlocked when either its own flag or the global flag is true, and the
      // result updates whenever either source changes.
      isUnlocked = _isUnlocked.zip(everythingInGameUnlocked, F.or2);

      (customization, currentCarParts) = customizationData.fold(
        // no customization data, just use the default parts for everything
        () => F.t(F.none<Customization>(), new CurrentlyUsedCarParts(RxVal.a(carSprites.defaultCarParts()))),
        data => {
          // The serializer is built from the default parts plus the shared customization parts, so
          // a saved key can only resolve to a part in that combined list; the default value is
          // none.
          var partModelsPref = PrefVal.player.custom(
            binding.uniqueIdentifier, F.none<PartModelsForSingleCar>(),
            savedCarRw(getAllParts(carSprites, data.some(), data.cfg.partUnlocksForAllCarsCfg))
          );
          // A none in the pref means no selection was saved, so the car's default parts are used;
          // a saved selection is turned into the concrete parts for the car.
          var currentCarParts = partModelsPref.map(maybePartModel =>
            maybePartModel.fold(
              // if there is no current selection, then the default parts are used.
              carSprites.defaultCarParts,
              a => a.partsForSingleCar()
            )
          );
          var currentCarPartsModel = new CurrentlyUsedCarParts(currentCarParts);
          var currentSavedCarParts = new CurrentSavedCarParts(partModelsPref);
          // The customization and the used-parts model wrap the same pref, so a write through
          // updateCar shows up in currentCarParts.
          return F.t(new Customization(data, currentSavedCarParts).some(), currentCarPartsModel);
        }
      );
    }

    /// <summary>
    /// This is none when the factory had no customization data; in that case updateCar does
    /// nothing.
    /// </summary>
    readonly Option<Customization> customization;
    readonly PrefVal<bool> _isUnlocked;
    public readonly IRxVal<bool> isUnlocked;
    public readonly CarBinding binding;
    public readonly CurrentlyUsedCarParts currentCarParts;

    /// <summary>
    /// Wraps the pref holding the saved selection; equality delegates to the pref object's own
    /// Equals.
    /// </summary>
    public struct CurrentSavedCarParts : System.IEquatable<CurrentSavedCarParts> {
      public readonly PrefVal<Option<PartModelsForSingleCar>> parts;

      public CurrentSavedCarParts(PrefVal<Option<PartModelsForSingleCar>> parts) {
        this.parts = parts;
      }

      public override string ToString() => $"CurrentSavedCarParts(parts: {parts})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // Starting from 0, 0 * 397 ^ h is h, so the hash is just the pref's hash, or 0 when it
          // is null.
          hashCode = (hashCode * 397) ^ (parts == null ? 0 : ((object) parts).GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(CurrentSavedCarParts other) => ((object) parts).Equals(other.parts);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CurrentSavedCarParts && Equals((CurrentSavedCarParts) obj);
      }

      public static bool operator ==(CurrentSavedCarParts left, CurrentSavedCarParts right) => left.Equals(right);
      public static bool operator !=(CurrentSavedCarParts left, CurrentSavedCarParts right) => !left.Equals(right);
    }

    public struct CurrentlyUsedCarParts : System.IEquatable<CurrentlyUsedCarParts> {
      public readonly IRxVal<PartsForSingleCar> parts;
      public CurrentlyUsedCarParts(IRxVal<PartsForSingleCar> parts) { this.parts = parts; }
      public override string ToString() => $"CurrentlyUsedCarParts(parts: {parts})";
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (parts == null ? 0 : ((object) parts).GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(CurrentlyUsedCarParts other) => ((object) parts).Equals(other.parts);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CurrentlyUsedCarParts && Equals((CurrentlyUsedCarParts) obj);
      }

      public static bool operator ==(CurrentlyUsedCarParts left, CurrentlyUsedCarParts right) => left.Equals(right);
      public static bool operator !=(CurrentlyUsedCarParts left, CurrentlyUsedCarParts right) => !left.Equals(right);
    }

    /// <summary>
    /// Sprites come from the binding, which is fixed at construction.
    /// </summary>
    CarSprites carSprites => binding.sprites;

    /// <summary>
    /// Saving is called explicitly after setting, and isUnlocked turns true through the zip above.
    /// </summary>
    public void unlockPermanently() {
      _isUnlocked.value = true;
      _isUnlocked.save();
    }

    /// <summary>
    /// Uses the sprites and config that are passed in rather than the binding's own, and adds the
    /// shared parts only when customization exists.
    /// </summary>
    [PublicAPI]
    public FittingPartsData getFittingPartData(CarSprites sprites, PartUnlocksForAllCarsCfg cfg) {
      var allParts = getAllParts(sprites, customization.map(a => a.initData), cfg);
      var allSlots = sprites.allSlots;
      return new FittingPartsData(
        getFittingPartsForType(allParts.wheelPartModels, allSlots),
        getFittingPartsForType(allParts.accessoryPartModels, allSlots),
        getFittingPartsForType(allParts.bodyPartModels, allSlots),
        allSlots
      );
    }

    [PublicAPI] public void updateCar(PartModelsForSingleCar partModels) {
      // Looping over the Option runs the body zero or one time, so without customization the call
      // is a no-op.
      foreach (var c in customization)
        c.currentSavedCarParts.parts.value = partModels.some();
    }

    public class Customization : System.IEquatable<Customization> {
      public readonly CustomizationInitData initData;
      public readonly CurrentSavedCarParts currentSavedCarParts;

      public Customization(CustomizationInitData initData, CurrentSavedCarParts currentSavedCarParts) {
        this.initData = initData;
        this.currentSavedCarParts = currentSavedCarParts;
      }

      public override string ToString() =>
        $"Customization(initData: {initData}, currentSavedCarParts: {currentSavedCarParts})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // Combines both fields in order, so two customizations with equal data and equal prefs
          // hash the same.
          hashCode = (hashCode * 397) ^ initData.GetHashCode();
          hashCode = (hashCode * 397) ^ currentSavedCarParts.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(Customization other) =>
        initData.Equals(other.initData) && currentSavedCarParts.Equals(other.currentSavedCarParts);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        return obj is Customization && Equals((Customization) obj);
      }

      public static bool operator ==(Customization left, Customization right) => Equals(left, right);
      public static bool operator !=(Customization left, Customization right) => !Equals(left, right);
    }

    /// <summary>
    /// Joins the sprite-derived default part models with the shared models when init data is
    /// present; with none, only the defaults are returned.
    /// </summary>
    static CarPartModels getAllParts(
      CarSprites sprites, Option<CustomizationInitData> initData,
      PartUnlocksForAllCarsCfg cfg
    ) =>
      sprites.allDefaultPartModels(cfg) +
      initData.map(a => a.sharedCarPartModels);

    /// <summary>
    /// Keeps parts whose type fits at least one slot, then groups them by type into sets. A type
    /// with no fitting part has no key in the result, so callers must handle a missing key rather
    /// than an empty set.
    /// </summary>
    static IDictionary<CarPartType, ImmutableHashSet<CarPartModel<T>>> getFittingPartsForType<T>(
      IEnumerable<CarPartModel<T>> parts, CarSlots allSlots
    ) where T : CarPartBinding =>
      parts
        .Where(@_ => allSlots.slots.Any(s => s.canFit(@_.binding.type)))
        .GroupBy(a => a.binding.type, a => a, (k, v) => F.kv(k, v.ToImmutableHashSet()))
        .toDict();

    /// <summary>
    /// A part is written as its prefKey string and read back by finding a part with the same key in
    /// the given list.
    /// </summary>
    static ISerializedRW<CarPartModel<T>> carPartDataRw<T>(IEnumerable<CarPartModel<T>> parts) where T : CarPartBinding =>
      SerializedRW.str.map(
        savedKey => parts.find(part => part.prefKey == savedKey),
        part => part.prefKey
      );

    static ISerializedRW<Option<CarPartModel<T>>> carPartDataOptRw<T>(IEnumerable<CarPartModel<T>> parts)
      where T : CarPartBinding => carPartDataRw(parts).opt();

    static ISerializedRW<ImmutableHashSet<CarPartModel<T>>> partsRw<T>(IEnumerable<CarPartModel<T>> parts)
      where T : CarPartBinding => carPartDataRw(parts).immutableHashSet();

    /// <summary>
    /// One optional reader-writer serves both wheel positions. The body is required, each wheel
    /// side is optional and accessories form a set, and the whole record is wrapped as optional to
    /// match the pref's type.
    /// </summary>
    static ISerializedRW<Option<PartModelsForSingleCar>> savedCarRw(CarPartModels parts) {
      var wheelRw = carPartDataOptRw(parts.wheelPartModels);
      return carPartDataRw(parts.bodyPartModels)
        .and(wheelRw, wheelRw, partsRw(parts.accessoryPartModels),
          (body, rightWheels, leftWheels, accessories) =>
            new PartModelsForSingleCar(body, rightWheels, leftWheels, accessories),
          p => p.body, p => p.rightWheels, p => p.leftWheels, p => p.accessories
        ).opt();
    }
  }

  /// <summary>
  /// Value type pairing the reward options with the coin count collected in a level, if any.
  /// </summary>
  public class CoinsReward : System.IEquatable<CoinsReward> {
    public readonly Level.CoinsRewardOptions options;
    public readonly Option<uint> coinsCollectedInLevelOpt;

    public CoinsReward(Level.CoinsRewardOptions options, Option<uint> coinsCollectedInLevelOpt) {
      this.options = options;
      this.coinsCollectedInLevelOpt = coinsCollectedInLevelOpt;
    }

    public override string ToString() => $"CoinsReward(options: {options}, coinsCollectedInLevelOpt: {coinsCollectedInLevelOpt})";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // A null options contributes 0, so only the coin option changes the hash in that case.
        hashCode = (hashCode * 397) ^ (options == null ? 0 : options.GetHashCode());
        hashCode = (hashCode * 397) ^ coinsCollectedInLevelOpt.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(CoinsReward other) =>
      options.Equals(other.options) && coinsCollectedInLevelOpt.Equals(other.coinsCollectedInLevelOpt);

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is CoinsReward && Equals((CoinsReward) obj);
    }

    /// <summary>
    /// The static object.Equals returns true when both sides are null and false when only one is,
    /// and only then calls the override, so the operators work with null operands.
    /// </summary>
    public static bool operator ==(CoinsReward left, CoinsReward right) => Equals(left, right);
    public static bool operator !=(CoinsReward left, CoinsReward right) => !Equals(left, right);
  }
}

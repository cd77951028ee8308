/*
 * Pairs a part binding with an optional color and turns each pair into a model that tracks which
 * cars can use it. Models are cached by a key built from the part GUID and the color GUID, so
 * repeated create calls for the same pair share one instance. Unlock state is a player preference
 * stored as either a set of car identifiers or a bool meaning all cars. It is read lazily and
 * serialized through CarPartModel_.rw.
 */
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Models;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using System.Collections.Immutable;

namespace Assets.Code.Cars.Customizable {
  using Data = ISerializedRW<Either<ImmutableHashSet<string>, bool>>;

  public static class CarPartModel_ {
    /// <summary>
    /// The left side stores a set of car identifiers as a string array, and repeated entries
    /// collapse into one when read back. The right side stores the all-cars flag.
    /// </summary>
    public static readonly Data rw =
      SerializedRW.either(
        SerializedRW.immutableArray(SerializedRW.str).map(
          arr => arr.ToImmutableHashSet().some(),
          set => set.ToImmutableArray()
        ),
        SerializedRW.boolean
      );
  }

  public static class CarPartBindingWithColor {
    /// <summary>
    /// Virker som C#/CLR har bedre kontrol paa type inference med statiske funktioner.
    /// </summary>
    public static CarPartBindingWithColor<Binding> a<Binding>(
      Binding binding, Option<ColorData> colorOpt
    ) where Binding : CarPartBinding => new CarPartBindingWithColor<Binding>(binding, colorOpt);
  }

  /// <summary>
  /// A value pair whose equality and hash depend on both the binding and the color option.
  /// </summary>
  public struct CarPartBindingWithColor<Binding> : IEquatable<CarPartBindingWithColor<Binding>>
    where Binding : CarPartBinding
  {
    public readonly Binding binding;
    public readonly Option<ColorData> colorOpt;

    public CarPartModel<Binding> createModel(PartUnlocksForAllCarsCfg unlockCfg) =>
      CarPartModel<Binding>.create(this, unlockCfg);

    public CarPartBindingWithColor(Binding binding, Option<ColorData> colorOpt) {
      this.binding = binding;
      this.colorOpt = colorOpt;
    }

    public override string ToString() =>
      $"CarPartBindingWithColor(binding: {binding}, colorOpt: {colorOpt})";

    public override int GetHashCode() {
      var hash = 0;
      // Combines the two hashes with the multiplier 397, and a null binding contributes 0.
      hash = hash * 397 ^ (binding == null ? 0 : binding.GetHashCode());
      hash = hash * 397 ^ colorOpt.GetHashCode();
      return hash;
    }

    public bool Equals(CarPartBindingWithColor<Binding> other) =>
      binding.Equals(other.binding) && colorOpt.Equals(other.colorOpt);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      return obj is CarPartBindingWithColor<Binding> && Equals((CarPartBindingWithColor<Binding>) obj);
    }

    public static bool operator ==(CarPartBindingWithColor<Binding> left, CarPartBindingWithColor<Binding> right) =>
      left.Equals(right);
    public static bool operator !=(CarPartBindingWithColor<Binding> left, CarPartBindingWithColor<Binding> right) =>
      !left.Equals(right);
  }

  public class CarPartModel<Binding> : CarPartModel, IEquatable<CarPartModel<Binding>> where Binding : CarPartBinding {
    static readonly Dictionary<string, CarPartModel<Binding>> cache =
      new Dictionary<string, CarPartModel<Binding>>();

    public static IEnumerable<CarPartModel<Binding>> createAllColorModels(
      Binding partData,
      Option<ColorData> defaultColor,
      PartUnlocksForAllCarsCfg partUnlockCfg
    ) => 
      partData.allColors.Concat(defaultColor).ToImmutableList() is var colors 
        && colors.Any()
        ? colors.Select(color => create(
            new CarPartBindingWithColor<Binding>(partData, color.some()),
            partUnlockCfg
          ))
        : create(
            new CarPartBindingWithColor<Binding>(partData, F.none<ColorData>()),
            partUnlockCfg
          ).Yield();

    public static CarPartModel<Binding> create(
      CarPartBindingWithColor<Binding> binding,
      PartUnlocksForAllCarsCfg partUnlockCfg
    ) {
      // The key is the part GUID alone for a colorless pair, or the part GUID, a pipe, then the
      // color GUID. It also names the stored preference.
      var prefKey = $"{binding.binding.guid}{binding.colorOpt.fold("", color => $"|{color.guid}")}";

      // A later call with the same key returns the first model even if partUnlockCfg differs,
      // because the config is only read when a model is built.
      return cache.getOrUpdate(
        prefKey,
        () => new CarPartModel<Binding>(binding, partUnlockCfg, prefKey)
      );
    }

    /// <summary>
    /// Lazy, so the preference is not read until the first unlock query or change.
    /// </summary>
    readonly LazyVal<IRxRef<Either<ImmutableHashSet<string>, bool>>> unlockedData;
    public readonly CarPartBindingWithColor<Binding> bindingWithColor;

    public string prefKey { get; }
    public Binding binding => bindingWithColor.binding;
    public Option<ColorData> colorOpt => bindingWithColor.colorOpt;
    CarPartBinding CarPartModel.binding => binding;

    /// <summary>
    /// Example: a base of 100, a part multiplier of 1.5 and a color multiplier of 2 give 300.
    /// Without a color the result is 150.
    /// </summary>
    public float getCoinPrice(float baseCoinPrice) =>
      baseCoinPrice * binding.coinPriceMultiplier *
      colorOpt.fold(() => 1f, c => c.coinPriceMultiplier);

    CarPartModel(
      CarPartBindingWithColor<Binding> bindingWithColor,
      PartUnlocksForAllCarsCfg partUnlockCfg,
      string prefKey
    ) {
      this.bindingWithColor = bindingWithColor;
      this.prefKey = prefKey;
      this.unlockedData = F.lazy(
        () => PrefVal.player.custom(
          prefKey,
          partUnlockCfg.value ? new Either<ImmutableHashSet<string>, bool>(false)
            : new Either<ImmutableHashSet<string>, bool>(ImmutableHashSet.Create<string>()),
          CarPartModel_.rw
        )
      );
    }

    /// <summary>
    /// Bypasses the cache and the preference setup and uses the supplied unlock data as is.
    /// </summary>
    public CarPartModel(
      LazyVal<IRxRef<Either<ImmutableHashSet<string>, bool>>> unlockedData,
      CarPartBindingWithColor<Binding> bindingWithColor,
      string prefKey
    ) {
      this.unlockedData = unlockedData;
      this.bindingWithColor = bindingWithColor;
      this.prefKey = prefKey;
    }

    public bool isUsable(CarsSkinModel car,
      IImmutableSet<CarPartModel> defaultParts, IRxVal<bool> everythingInGameIsUnlocked
    ) => everythingInGameIsUnlocked.value
      || defaultParts.Contains(this)
      || isUnlocked(car, unlockedData.strict.value);

    public IRxVal<bool> isUsableRx(
      CarsSkinModel car,
      IImmutableSet<CarPartModel> defaultParts, IRxVal<bool> everythingInGameIsUnlocked
    ) => defaultParts.Contains(this)
      ? RxVal.cached(true)
      : unlockedData.strict.map(e => isUnlocked(car, e))
        .zip(everythingInGameIsUnlocked, F.or2);

    /// <summary>
    /// Replaces any per-car set with the all-cars flag.
    /// </summary>
    public void unlockPermanentlyForAllCars() => unlockedData.strict.value = true;

    public void unlockPermanentlyFor(CarsSkinModel car) => 
      unlockedData.strict.value = unlockedData.strict.value.map(
        set => set.Add(car.binding.uniqueIdentifier),
        _ => true
      );

    /// <summary>
    /// In set mode, unlocked means the car's identifier is in the set. In flag mode, the flag alone
    /// decides.
    /// </summary>
    static bool isUnlocked(CarsSkinModel car, Either<ImmutableHashSet<string>, bool> pref) => 
      pref.fold(set => set.Contains(car.binding.uniqueIdentifier), b => b);

    public override string ToString() =>
      $"CarPartModel(unlockedData: {unlockedData}, bindingWithColor: {bindingWithColor}, prefKey: {prefKey})";

    public override int GetHashCode() {
      var hash = 0;
      hash = hash * 397 ^ (unlockedData == null ? 0 : unlockedData.GetHashCode());
      hash = hash * 397 ^ bindingWithColor.GetHashCode();
      hash = hash * 397 ^ (prefKey == null ? 0 : prefKey.GetHashCode());
      return hash;
    }

    public bool Equals(CarPartModel<Binding> other) =>
      unlockedData.Equals(other.unlockedData)
      && bindingWithColor.Equals(other.bindingWithColor)
      && string.Equals(prefKey, other.prefKey);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is CarPartModel<Binding> && Equals((CarPartModel<Binding>) obj);
    }

    public static bool operator ==(CarPartModel<Binding> left, CarPartModel<Binding> right) =>
      Equals(left, right);
    public static bool operator !=(CarPartModel<Binding> left, CarPartModel<Binding> right) =>
      !Equals(left, right);
  }
}

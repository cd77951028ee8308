/*
 * Builds the game's car and world models from game data, sets up rules that unlock worlds, and
 * works out whether anything was ever purchased. The constructor runs in a fixed order. It first
 * builds the car models, then the world models through createWorldModels, which may trim or
 * reorder worlds by display mode. It then wires unlock subscriptions and registers debug console
 * actions, each phase inside its own timing scope. CarPartModels groups wheel, accessory and body
 * part models into sets, builds their union lazily and can be merged with +.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Code;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using com.beltelor.LORVARELGame.tlpiab;

namespace Assets.Code.Init {
  public class ModelsInitPart {
    public readonly AllCars allCars;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly GamePrefs gamePrefs = new GamePrefs();
    public readonly IRxVal<bool> somethingEverPurchased;
    /// <summary>
    /// Every subscription made in the constructor is registered against this tracker.
    /// </summary>
    readonly IDisposableTracker tracker = new DisposableTracker();

    public struct AllCars {
      public readonly ImmutableArray<CarsSkinModel> models;
      
      public AllCars(ImmutableArray<CarsSkinModel> models) { this.models = models; }
    }
    
    public ModelsInitPart(
      DataForGameType gameData, 
      Option<IAPStateProvider> iab,
      IRxVal<bool> additionalSomethingEverPurchased,
      LORVARELAnalytics analytics,
      ITiming timing,
      Option<GreedyGamePromotion.Init> ggPromotion,
      UnlockedFeatures unlockedFeatures,
      Option<CustomizationInitData> customizationInitData,
      CarsSkinModel.Factory carSkinModelFactory,
      Option<WorldsDisplayMode> worldsDisplayModeOpt
    ) {
      using (timing.frameScope("car models")) {
        // The promotion yields zero or one car binding: none when there is no promotion or when it
        // has no promo car data.
        var allCarBindingsFromGGPromo = 
          ggPromotion
            .flatMap(_ => _.promoCarDataOpt.map(_1 => _1.carBinding))
            .asEnumerable();

        var allCarBindings = 
          gameData.worlds.asEnumerable().SelectMany(w => w.cars.a)
          .Concat(allCarBindingsFromGGPromo);

        // Distinct gives a car binding listed by several worlds, or also supplied by the
        // promotion, a single model, using the bindings' default equality.
        allCars = new AllCars(
          allCarBindings
          .Distinct()
          .Select(c => {
            // This runs once per distinct binding, while ToImmutableArray materialises the lazy
            // sequence.
            timing.scopeIteration();
            return carSkinModelFactory.Invoke(c);
          })
          .ToImmutableArray()
        );
      }
      
      using (timing.frameScope("world models")) {
        wModels = createWorldModels(
          iab, gameData.worlds, analytics, timing,
          carSkinModelFactory,
          worldsDisplayModeOpt
        );
      }
      
      using (timing.frameScope("rest")) {
        // First one is unlocked always.
        wModels[0].unlockTemporary();
        WorldModel.DEFAULT = wModels[0];

        // A true value temporarily unlocks every world. A false value does nothing, so worlds
        // already unlocked are not locked again.
        unlockedFeatures.unlockedAllWorlds.subscribe(tracker, unlocked => {
          if (unlocked) foreach (var w in wModels) w.unlockTemporary();
        });

        // If unlock by playing all previous worlds - add it
        if (unlockedFeatures.unlockNextWorldAfterCompletingAllLevels) {
          // Zip pairs each world with the one after it: [W0, W1, W2] gives (W0, W1) and (W1, W2).
          // The last world has no successor and unlocks nothing.
          foreach (var (current, next) in wModels.zip(wModels.Skip(1))) {
            current.levelsCompleted.subscribe(tracker, levelsCompleted => {
              // When the completed count reaches the world's level count, for example 10 of 10,
              // the next world is unlocked permanently.
              if (levelsCompleted >= current.binding.numberOfLevels) next.unlockPermanently();
            });
          }
        }

        // A world without purchase info adds a constant false. The result is true as soon as any
        // world's purchase flag or the extra flag is true.
        somethingEverPurchased = wModels
          .Select(w => w.purchaseInfoOpt.fold(
            RxVal.cached(false),
            _1 => _1.isPurchasedBool()
          ))
          .Concat(additionalSomethingEverPurchased)
          .anyOf(cache: true);
      }

      // The handler is attached once but runs on every console show, registering these actions
      // each time.
      using (timing.frameScope("dconsole"))
        DConsole.instance.onShow += dc => {
          { // Unlocking stuff
            var reg = dc.registrarFor("Unlock stuff");
            reg.register("Unlock all levels", () => {
              // When unlockNextWorldAfterCompletingAllLevels is set, setting the counts to the
              // maximum also fires the next-world subscriptions above.
              foreach (var w in wModels) w.levelsCompleted.value = w.binding.numberOfLevels;
            });

            reg.register("Unlock all worlds", () => {
              foreach (var w in wModels) w.unlockPermanently();
            });

            reg.register("Unlock all cars", () => {
              foreach (var c in allCars.models) c.unlockPermanently();
            });

            reg.register("Unlock shared parts", () => {
              // Without customization data the sequence is empty and nothing is unlocked. strict
              // forces the lazily built union of shared parts.
              foreach (var p in 
                customizationInitData
                .fold(Enumerable.Empty<CarPartModel>, data => data.sharedCarPartModels.all.strict)
              ) {
                p.unlockPermanentlyForAllCars();
              }
            });
          }
        };
    }

    static ImmutableArray<WorldModel> createWorldModels(
      Option<IAPStateProvider> iab,
      IEnumerable<WorldBinding> bindings, LORVARELAnalytics analytics,
      ITiming timing,
      CarsSkinModel.Factory createModel,
      Option<WorldsDisplayMode> worldsDisplayModeOpt
    ) {
      // The bindings are copied into a list so that removing or swapping entries leaves the
      // caller's sequence untouched.
      var bindingsMutable = bindings.ToList();
      // Iterating an Option runs the body once when a mode is given and not at all when it is
      // none.
      foreach (var worldsDisplayMode in worldsDisplayModeOpt) {
        // With fewer than two worlds the error is only logged and the bindings keep their order.
        if (bindingsMutable.Count < 2) {
          ILogExts.error(Log.d, $"Can't use {nameof(WorldsDisplayMode)} in a game that has less than 2 worlds");
        } else {
          switch (worldsDisplayMode) {
            // RemoveAt(1) drops only the second world, so [A, B, C] becomes [A, C].
            case WorldsDisplayMode.OnlyA: 
              bindingsMutable.RemoveAt(1); break;
            case WorldsDisplayMode.OnlyB: 
              // RemoveAt(0) drops the first world, so [A, B, C] becomes [B, C].
              bindingsMutable.RemoveAt(0); break;
            case WorldsDisplayMode.AThenB: 
            case WorldsDisplayMode.AThenBUnlocked: 
              break;
            // These modes swap the first two worlds: [A, B, C] becomes [B, A, C].
            case WorldsDisplayMode.BThenA: 
            case WorldsDisplayMode.BThenAUnlocked:
              var b = bindingsMutable[0];
              bindingsMutable[0] = bindingsMutable[1];
              bindingsMutable[1] = b;
              break;
            // An unknown mode is logged and the order is left unchanged.
            default:
              ILogExts.error(Log.d, new ArgumentOutOfRangeException(nameof(worldsDisplayMode), worldsDisplayMode.ToString()));
              break;
          }
        }
      }

      var ret = bindingsMutable.Select(w => {
        timing.scopeIteration();
        return new WorldModel(iab, w, analytics, createModel);
      }).ToImmutableArray();

      // This second pass runs after the models exist, because unlocking needs WorldModel
      // instances. The length check guards the indexing, since the earlier step only logged when
      // there were fewer than two worlds.
      foreach (var worldsDisplayMode in worldsDisplayModeOpt) {
        if (ret.Length >= 2) {
          var w1 = ret[0];
          var w2 = ret[1];
          if (worldsDisplayMode == WorldsDisplayMode.AThenBUnlocked || worldsDisplayMode == WorldsDisplayMode.BThenAUnlocked) {
            w1.unlockTemporary();
            w2.unlockTemporary();
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Two values are equal when both cfg and sharedCarPartModels compare equal through their own
    /// Equals.
    /// </summary>
    public struct CustomizationInitData : IEquatable<CustomizationInitData> {
      public readonly CarCustomizationCfg cfg;
      public readonly CarPartModels sharedCarPartModels;

      public CustomizationInitData(CarCustomizationCfg cfg, CarPartModels sharedCarPartModels) {
        this.cfg = cfg;
        this.sharedCarPartModels = sharedCarPartModels;
      }

      public override string ToString() =>
        "CustomizationInitData(cfg: " + cfg + ", sharedCarPartModels: " + sharedCarPartModels + ")";

      /// <summary>
      /// The hash starts at 0 and multiplies by 397 before XOR-ing in each field, so the fields'
      /// order affects the result. A null sharedCarPartModels adds 0.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ cfg.GetHashCode();
          hashCode = (hashCode * 397) ^ (sharedCarPartModels == null ? 0 : sharedCarPartModels.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(CustomizationInitData other) =>
        cfg.Equals(other.cfg) && sharedCarPartModels.Equals(other.sharedCarPartModels);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CustomizationInitData && Equals((CustomizationInitData) obj);
      }

      public static bool operator ==(CustomizationInitData left, CustomizationInitData right) => left.Equals(right);
      public static bool operator !=(CustomizationInitData left, CustomizationInitData right) => !left.Equals(right);
    }
  }

  public class CarPartModels : IEquatable<CarPartModels> {
    public readonly ImmutableHashSet<CarPartModel<WheelPartBinding>> wheelPartModels;
    public readonly ImmutableHashSet<CarPartModel<AccessoryPartBinding>> accessoryPartModels;
    public readonly ImmutableHashSet<CarPartModel<BodyPartBinding>> bodyPartModels;
    /// <summary>
    /// The union is built on first access. It upcasts body parts to the base CarPartModel type,
    /// appends wheels and accessories, and keeps each distinct element once.
    /// </summary>
    public readonly LazyVal<ImmutableHashSet<CarPartModel>> all;

    public CarPartModels(
      ImmutableHashSet<CarPartModel<WheelPartBinding>> wheelPartModels,
      ImmutableHashSet<CarPartModel<AccessoryPartBinding>> accessoryPartModels,
      ImmutableHashSet<CarPartModel<BodyPartBinding>> bodyPartModels
    ) {
      this.wheelPartModels = wheelPartModels;
      this.accessoryPartModels = accessoryPartModels;
      this.bodyPartModels = bodyPartModels;
      this.all = F.lazy(() =>
        bodyPartModels.Select(m => m.upcast<CarPartModel<BodyPartBinding>, CarPartModel>())
          .Concat3(wheelPartModels)
          .Concat3(accessoryPartModels)
          .ToImmutableHashSet()
      );
    }

    /// <summary>
    /// Builds only shared wheel and accessory models, and the body set is left empty. Each binding
    /// expands into all of its color variants with no base color, and each hash set keeps
    /// duplicates once.
    /// </summary>
    public static CarPartModels createSharedModels(
      ImmutableArray<CarPartBinding> carPartBindings,
      PartUnlocksForAllCarsCfg partUnlocksForAllCars
    ) {
      var wModels = 
        carPartBindings.OfType<WheelPartBinding>()
          .SelectMany(b => CarPartModel<WheelPartBinding>.createAllColorModels(b, F.none<ColorData>(), partUnlocksForAllCars))
          .ToImmutableHashSet();

      var aModels = 
        carPartBindings.OfType<AccessoryPartBinding>()
          .SelectMany(b => CarPartModel<AccessoryPartBinding>.createAllColorModels(b, F.none<ColorData>(), partUnlocksForAllCars))
          .ToImmutableHashSet();

      return new CarPartModels(wModels, aModels, ImmutableHashSet<CarPartModel<BodyPartBinding>>.Empty);
    }

    /// <summary>
    /// Each category becomes the set union of both operands, and the new instance builds its own
    /// lazy union, so [w1] + [w1, w2] gives [w1, w2].
    /// </summary>
    public static CarPartModels operator +(CarPartModels self, CarPartModels other) =>
      new CarPartModels(
        immutableHashSetUnion(self.wheelPartModels, other.wheelPartModels),
        immutableHashSetUnion(self.accessoryPartModels, other.accessoryPartModels),
        immutableHashSetUnion(self.bodyPartModels, other.bodyPartModels)
      );
    
    static ImmutableHashSet<A> immutableHashSetUnion<A>(ImmutableHashSet<A> a, ImmutableHashSet<A> b) =>
      a.AsEnumerable().Concat(b.AsEnumerable()).ToImmutableHashSet();

    /// <summary>
    /// A none operand returns self unchanged, with no new instance.
    /// </summary>
    public static CarPartModels operator +(CarPartModels self, Option<CarPartModels> other) =>
      other.isSome ? self + other.__unsafeGetValue : self;

    public override string ToString() =>
      "CarPartModels(wheelPartModels: " + wheelPartModels +
      ", accessoryPartModels: " + accessoryPartModels +
      ", bodyPartModels: " + bodyPartModels +
      ", all: " + all + ")";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ (wheelPartModels == null ? 0 : wheelPartModels.GetHashCode());
        hashCode = (hashCode * 397) ^ (accessoryPartModels == null ? 0 : accessoryPartModels.GetHashCode());
        hashCode = (hashCode * 397) ^ (bodyPartModels == null ? 0 : bodyPartModels.GetHashCode());
        hashCode = (hashCode * 397) ^ (all == null ? 0 : all.GetHashCode());
        return hashCode;
      }
    }

    /// <summary>
    /// Each field is compared through its own Equals. ImmutableHashSet does not override Equals, so
    /// sets built separately with the same contents compare as unequal.
    /// </summary>
    public bool Equals(CarPartModels other) =>
      wheelPartModels.Equals(other.wheelPartModels)
      && accessoryPartModels.Equals(other.accessoryPartModels)
      && bodyPartModels.Equals(other.bodyPartModels)
      && all.Equals(other.all);

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is CarPartModels && Equals((CarPartModels) obj);
    }

    /// <summary>
    /// The static object.Equals returns true when both sides are null and false when only one is,
    /// and otherwise calls Equals(object).
    /// </summary>
    public static bool operator ==(CarPartModels left, CarPartModels right) => Equals(left, right);
    public static bool operator !=(CarPartModels left, CarPartModels right) => !Equals(left, right);
  }
}

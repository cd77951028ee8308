using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.Customizable;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Functional.higher_kinds;
using com.beltelor.TLPLib.ResourceReference;
using UnityEngine;

namespace Assets.Code {
  public partial class CarSprites {
    // Where a part is drawn in the car: wheels behind the body, the body, wheels on top of it, then each
    // accessory placement group above the one before.
    const float
      ORDER_WHEEL_BEHIND_BODY = -1,
      ORDER_BODY = 0,
      ORDER_WHEEL_ON_TOP_OF_BODY = 1,
      ORDER_FIRST_ACCESSORY_GROUP = 2;

    /// <summary>
    /// Loads the sprites of each part (the loads run in the container <typeparamref name="W"/>: at once or in
    /// the background) and gives what spawns them on a car's sprites: the body on its spot, each wheel on every
    /// wheel placement of its side, each accessory on the spots its placement group has for its type.
    /// </summary>
    static Tpl<IAsyncOperation, HigherKind<W, SpawnCarParts>> loadCarPartsSpawner<W>(
      Func<ILoader<CarPartSprites>, Tpl<IAsyncOperation, HigherKind<W, CarPartSprites>>> load,
      IMonad<W> monad, LoaderArgs args
    ) {
      var parts = args.parts;
      var layerOpt = args.layerOpt;
      var materialFactory = args.carMaterialFactory;

      Tpl<IAsyncOperation, HigherKind<W, SpawnersFor>> loadSpawners<Binding>(
        CarPartBindingWithColor<Binding> part, Func<CarPartSprites, SpawnersFor> spawnersFor
      ) where Binding : CarPartBinding =>
        load(part.binding.partLoader).map2(prefab => monad.map(prefab, spawnersFor));

      SpawnersFor wheelSpawners(
        CarPartSprites prefab, CarPartBindingWithColor<WheelPartBinding> wheel,
        Func<CarSprites, UnityOptionWheelPlacements> side
      ) => instance =>
        side(instance).value.asEnum().SelectMany(placements => placements.wheelPlacements).Select(placement =>
          new OrderedSpawner(
            placement.wheelOrder == WheelPlacement.WheelOrder.BehindBody
              ? ORDER_WHEEL_BEHIND_BODY : ORDER_WHEEL_ON_TOP_OF_BODY,
            () => spawnPart(prefab, wheel, placement.position, Option<Vector3>.None, layerOpt, materialFactory)
          )
        );

      SpawnersFor accessorySpawners(CarPartSprites prefab, CarPartBindingWithColor<AccessoryPartBinding> accessory) {
        // a rider sits higher in a car with an open roof
        var scale = accessory.binding.asCharacter
          .filter(_ => parts.body.binding.hasOpenRoof)
          .map(character => Vector3.one * character.scaleMultiplierForOpenCars);
        return instance => instance._accessoryPlacementsGroups.SelectMany((group, index) =>
          group.placementSpots(accessory.binding.specificType).asEnum().SelectMany(spots => spots).Select(spot =>
            new OrderedSpawner(
              ORDER_FIRST_ACCESSORY_GROUP + index,
              () => spawnPart(prefab, accessory, spot, scale, layerOpt, materialFactory)
            )
          )
        );
      }

      var body = loadSpawners(parts.body, prefab => instance => new[] {
        new OrderedSpawner(
          ORDER_BODY,
          () => spawnPart(
            prefab, parts.body, instance._bodyPlacement.placementSpot, Option<Vector3>.None, layerOpt, materialFactory
          )
        )
      });
      var loads = new[] { body }
        .Concat(parts.rightWheels.asEnum().Select(wheel =>
          loadSpawners(wheel, prefab => wheelSpawners(prefab, wheel, a => a._rightWheelPlacements))
        ))
        .Concat(parts.leftWheels.asEnum().Select(wheel =>
          loadSpawners(wheel, prefab => wheelSpawners(prefab, wheel, a => a._leftWheelPlacements))
        ))
        .Concat(parts.accessories.Select(accessory =>
          loadSpawners(accessory, prefab => accessorySpawners(prefab, accessory))
        ))
        .ToList();

      var allSpawners = loads.Aggregate(
        monad.point(ImmutableList<SpawnersFor>.Empty),
        (acc, loaded) => monad.flatMap(acc, list => monad.map(loaded._2, list.Add))
      );
      return F.t(
        // the body is always loaded: its operation stands for all of them
        body._1,
        monad.map(allSpawners, list => (SpawnCarParts) (instance => instance.spawnParts(list.SelectMany(f => f(instance)))))
      );
    }

    /// <summary>
    /// Replaces the spawned parts with new ones, spawned and drawn in their order in the car; gives the parts'
    /// initializers the car's wheels.
    /// </summary>
    void spawnParts(IEnumerable<OrderedSpawner> spawners) {
      resetSprites();
      currentlySpawnedParts = spawners.OrderBy(s => s.orderInCar).Select(s => s.spawnPart()).ToImmutableList();
      var sortingOrder = 0;
      foreach (var part in currentlySpawnedParts) {
        sortingOrder = part.remapSortingOrders(Option<int>.None, sortingOrder);
        foreach (var initializer in part.additionalInitializers)
          initializer.init(leftWheelOpt.value.map(go => go.transform), rightWheelOpt.value.map(go => go.transform));
      }
    }
  }
}

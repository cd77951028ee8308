using System;
using System.Linq;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Cars.assets;
using Assets.Code.GameType;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.PlayUI;
using Spine;
using Spine.Unity;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host {
  /// <summary>
  /// The levels: each level's scene, built in code when the game loads it (<see cref="SceneContents"/>), and what the
  /// world gives a level: the car's physics prefab and the play UI (a wheeled car and the standard play UI unless a
  /// test calls <see cref="vehicle"/>). A level scene holds the root "Level" with its <see cref="Level"/> component,
  /// the car's "Start Position", the "Revive Points" along the way and the "Finish" trigger ahead.
  /// </summary>
  public static partial class Scene {
    /// <summary>How far ahead of the start the finish is.</summary>
    public const float finishDistance = 100;

    static Placeholders levelPlaceholders;

    /// <summary>The world's car and play UI, its car's assets (in Resources, "CarAssets/&lt;car id&gt;") and its
    /// levels' scenes.</summary>
    static void levels(WorldBinding world, CarBinding car, Placeholders placeholders) {
      levelPlaceholders = placeholders;
      var assets = ScriptableObject.CreateInstance<CarAssetsReference>();
      placeholders.fill(assets, null, depth);
      ResourceFolder.put("CarAssets/" + car.uniqueIdentifier, assets);
      vehicle(world, typeof(Car), typeof(StandardPlayUI));
      foreach (var label in world.getAllLevelLabels()) {
        var name = (string) label;
        SceneContents.put(name, () => level(name, placeholders));
      }
    }

    /// <summary>What the game data gives every level: the revive offer; the advanced flavour's worlds drive its
    /// motorbike with its play UI, the pony flavour's the pony.</summary>
    static void plays(GameFlavor flavor, DataForGameType data) {
      some(data.gamePrefabs, "_revivePopupPrefab", prefab(typeof(RevivePopupBinding), "revivePopupPrefab", data.gamePrefabs.transform));
      foreach (var world in data.worlds)
        if (flavor == GameFlavor.ADVANCED) {
          vehicle(world, typeof(AdvancedCar), typeof(AdvancedPlayUI));
          advanced(world);
        }
        else if (flavor == GameFlavor.CRASH) { // the pony, whose skeleton runs, idles and jumps
          vehicle(world, typeof(Car).Assembly.GetType("Assets.Code.PonyCar"), typeof(StandardPlayUI));
          var names = new[] { "runAnimation", "idleAnimation", "jumpAnimation" };
          foreach (var name in names) set(world.carPhysics, name, name);
          animated(get<SkeletonAnimation>(world.carPhysics, "ponyAnimation"), names);
        }
    }

    /// <summary>The skeleton's data gets the animations (each a second long); it plays the first.</summary>
    public static void animated(SkeletonAnimation skeleton, params string[] animations) {
      var data = new SkeletonData();
      foreach (var a in animations) data.animations.Add(new Spine.Animation(a, 1));
      skeleton.skeletonDataAsset.Initialize(data);
      set(skeleton, "_animationName", animations[0]);
    }

    /// <summary>Sets the owner's serialized option field (a UnityOption) to hold the value.</summary>
    public static void some(object owner, string field, object value) {
      var option = Activator.CreateInstance(fieldOf(owner, field).FieldType, true);
      set(option, "_value", value);
      set(option, "_isSome", true);
      set(owner, field, option);
    }

    /// <summary>Adds a world to the game data, made as the others are (before the game starts).</summary>
    public static WorldBinding addWorld(DataForGameType data) {
      var added = world(data.worlds.Length + 1, data.transform, levelPlaceholders);
      data.worlds = data.worlds.Append(added).ToArray();
      return added;
    }

    /// <summary>Gives the world a car physics prefab of the car type and a play UI of the play UI type.</summary>
    public static void vehicle(WorldBinding world, Type car, Type playUI) {
      set(world, "_carPhysics", carPrefab(car, world.transform));
      set(world, "_playUIPrefab", prefab(playUI, "playUIPrefab", world.transform));
      if (car == typeof(TrainCar)) // a train's cars (their sprites) hold the colours of its wagons' parts
        foreach (var c in Resources.Load<CarsGroup>("World Cars/" + world.iapData.uniqueId).cars)
          levelPlaceholders.fill(c.sprites.gameObject.AddComponent<TrainColorsBinding>(), c.sprites.transform, depth);
    }

    /// <summary>A prefab of the type (a component on its own object under parent), its references blank placeholders.</summary>
    public static Component prefab(Type type, string name, Transform parent) {
      var c = Placeholders.child(name, parent).AddComponent(type);
      levelPlaceholders.fill(c, c.transform, depth);
      return c;
    }

    /// <summary>A car's physics prefab: its body (a box on the body layer), centre of mass and parts blank
    /// placeholders; a car with wheels has each wheel (a circle on the wheel layer) under its body, on a motored joint
    /// of it.</summary>
    static BaseCar carPrefab(Type type, Transform parent) {
      var car = (BaseCar) prefab(type, "carPhysics", parent);
      set(car, "_canRevive", type == typeof(Car)); // a simple car
      car.body.gameObject.layer = (int) Layers.Body;
      car.body.gameObject.AddComponent<BoxCollider2D>();
      if (car is BaseCarWithWheels wheeled)
        foreach (var wheel in new[] { wheeled.leftWheel, wheeled.rightWheel }) {
          wheel.transform.SetParent(car.body.transform, false);
          wheel.gameObject.layer = (int) Layers.Wheel;
          wheel.gameObject.AddComponent<CircleCollider2D>();
          var joint = car.body.gameObject.AddComponent<WheelJoint2D>();
          joint.connectedBody = wheel;
          joint.useMotor = true;
        }
      return car;
    }

    /// <summary>A level scene's objects.</summary>
    static Level level(string name, Placeholders placeholders) {
      var root = new GameObject("Level");
      root.SetActive(false);
      var level = root.AddComponent<Level>();
      placeholders.fill(level, root.transform, depth);
      Placeholders.child("Start Position", root.transform);
      var revivePoints = Placeholders.child("Revive Points", root.transform).AddComponent<Ferr2D_Path>();
      for (var x = 0f; x < finishDistance; x += finishDistance / 4) revivePoints.pathVerts.Add(new Vector2(x, 0));
      some(level, "_revivePoints", revivePoints);
      var finish = Placeholders.child("Finish", root.transform);
      finish.tag = Tags.Finish;
      finish.transform.position = new Vector3(finishDistance, 0);
      finish.AddComponent<BoxCollider2D>().isTrigger = true;
      root.SetActive(true);
      return level;
    }
  }
}

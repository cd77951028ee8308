/*
 * Attaches a car's visual parts to its physics body and drives them every frame.
 * Inspector-configured placements for the body, the left and right wheels, and the accessory
 * groups are the source for default parts, slots and color models. Parts come from a spawner
 * delegate, loaded synchronously or asynchronously, that is then applied to an instance. init,
 * customizationUiInit, initUi, inMenuUpdate and lateUpdate act only on the parts in
 * currentlySpawnedParts at call time, and lateUpdate does nothing until init has set the car.
 * Fades run as one disposable coroutine at a time over every child sprite renderer and Spine
 * skeleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Assets.Code.Models;
using JetBrains.Annotations;
using Spine.Unity;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Functional.higher_kinds;
using com.beltelor.TLPLib.ResourceReference;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.validations;
using UnityEngine;
using UnityEngine.Serialization;
using static com.beltelor.TLPLib.Functional.F;

namespace Assets.Code
{
  public partial class CarSprites : MonoBehaviour, IMB_OnDrawGizmosSelected
  {
    /// <summary>
    /// Local distance below the transform origin where the wheels touch the ground. The gizmo draws
    /// it, and init uses it to keep that line in place when the sprites are scaled.
    /// </summary>
    public const float WHEEL_BOTTOM = 2.45f;

    public enum AnimatorSpeedType : byte
    {
      LeftWheelRotation,
      BodyVelocityX
    }

    public enum AnimatorClampType : byte
    {
      NonClamped, ClampedToZero, Mirrored
    }

    private enum EditorTab
    {
      Body, LeftWheel, RightWheel, Accesories, Misc
    }

    private const EditorTab defaultTab = EditorTab.Misc;

    #region Public api

    public IEnumerable<AccessoryPlacementGroup> accessoryPlacementsGroups => _accessoryPlacementsGroups;
    public Vector2 uiIconOffset => _uiIconOffset;
    public Rect uiDemoCarRect => _uiDemoCarRect;

    public ImmutableList<CarPartSprites> currentlySpawnedParts { get; private set; } = ImmutableList<CarPartSprites>.Empty;

    /// <summary>
    /// Builds one inspector label per accessory group, read by name through the Collection
    /// attribute on the groups field. Each label joins the partTitle of every placement type with
    /// ", " and is prefixed by the group index. A null type gives an empty entry, so two types A
    /// and B in group 0 read "[0] A, B".
    /// </summary>
    private string[] getAccessoryTypes =>
      _accessoryPlacementsGroups
      .Select((a, idx) => a.placements.Select(__ => __.type == null ? "" : __.type.partTitle).mkString(", ", $"[{idx}] "))
      .ToArray();

    /// <summary>
    /// Builds a fresh slot list on each call: one slot per accessory group, one per wheel side only
    /// when that side's option holds placements, and finally the body slot.
    /// </summary>
    public CarSlots allSlots => new CarSlots(_accessoryPlacementsGroups.Select(a => a.getSlot())
      .Concat(_leftWheelPlacements.value.map(a => a.getSlot()))
      .Concat(_rightWheelPlacements.value.map(a => a.getSlot()))
      .Concat(_bodyPlacement.getSlot())
      .ToImmutableList()
    );

    /// <summary>
    /// Expands every default part into all its color models, using the placement's default color
    /// and the unlock config. Right wheels, left wheels, accessory groups that have a default part,
    /// and the body each go into a hash set. Equal models from both wheel sides therefore collapse
    /// into one entry.
    /// </summary>
    public CarPartModels allDefaultPartModels(PartUnlocksForAllCarsCfg unlocksCfg)
    {
      IEnumerable<CarPartModel<Binding>> defaultPartModels<Binding>(Placement placement, Binding defaultPart)
        where Binding : CarPartBinding =>
        CarPartModel<Binding>.createAllColorModels(defaultPart, placement.defaultColor, unlocksCfg);

      return new CarPartModels(
        _rightWheelPlacements.value.asEnum().SelectMany(a => defaultPartModels(a, a.defaultPart)).Concat(
        _leftWheelPlacements.value.asEnum().SelectMany(a => defaultPartModels(a, a.defaultPart))).ToImmutableHashSet(),
        _accessoryPlacementsGroups.SelectMany(_ => _.defaultPartWithColor.asEnum().SelectMany(__ => defaultPartModels(_, __.binding))).ToImmutableHashSet(),
        defaultPartModels(_bodyPlacement, _bodyPlacement.defaultPart).ToImmutableHashSet()
      );
    }

    /// <summary>
    /// Pairs each placement's default part with its default color. A wheel side without placements
    /// stays empty, and collect drops accessory groups that have no default part.
    /// </summary>
    public PartsForSingleCar defaultCarParts()
    {
      return new PartsForSingleCar(
        new CarPartBindingWithColor<BodyPartBinding>(_bodyPlacement.defaultPart, _bodyPlacement.getDefaultColor),
        _rightWheelPlacements.value.map(a => new CarPartBindingWithColor<WheelPartBinding>(
          a.defaultPart, a.getDefaultColor
        )),
        _leftWheelPlacements.value.map(a => new CarPartBindingWithColor<WheelPartBinding>(
          a.defaultPart, a.getDefaultColor
        )),
        _accessoryPlacementsGroups.collect(a => a.defaultPartWithColor).ToImmutableHashSet()
      );
    }

    public Option<WheelSprite> leftWheelSprite { get; private set; }
    public Option<WheelSprite> rightWheelSprite { get; private set; }

    /// <summary>
    /// Parents the sprites to the car body and resets their local pose, then applies the optional
    /// scale and offset. Order matters: the scale correction overwrites localPosition, so the
    /// offset is added afterwards. Wheel sprites and rider slots are prepared before the parts' own
    /// init runs.
    /// </summary>
    public void init(BaseCar car)
    {
      this.car = car;
      transform.parent = car.body.transform;
      transform.localPosition = Vector3.zero;
      transform.localRotation = Quaternion.identity;
      foreach (var scale in car.spritesScale.value)
      {
        // The bottom line sits at -WHEEL_BOTTOM * scale after scaling, so shifting down by
        // WHEEL_BOTTOM * (1 - scale) puts it back at -2.45. For scale 0.8 the shift is -0.49.
        transform.localScale *= scale;
        // Correct car sprites position after we resize them
        transform.localPosition = new Vector3(0, -WHEEL_BOTTOM * (1f - scale));
      }
      foreach (var offset in car.spritesOffset.value) transform.localPosition += (Vector3) offset;
      
      // Only cars with wheels get WheelSprite components initialised with their wheels. For any
      // other car both wheel sprite properties keep their previous values.
      foreach (var baseCarWithWheels in opt(car as BaseCarWithWheels))
      {
        leftWheelSprite = leftWheelOpt.value.map(go => go.EnsureComponent<WheelSprite>().init(
          baseCarWithWheels.leftWheel, baseCarWithWheels
        ));
        rightWheelSprite = rightWheelOpt.value.map(go => go.EnsureComponent<WheelSprite>().init(
          baseCarWithWheels.rightWheel, baseCarWithWheels
        ));
        // slots.init runs once for each spawned part that carries a rider binding, and not at all
        // when no part has one or the car has no slots.
        foreach (var slots in baseCarWithWheels.motoCharacterSlots.value)
        foreach (var cpSprite in currentlySpawnedParts)
        foreach (var rider in cpSprite.motoCharacterBinding.value)
          slots.init(slots, rider);
      }
      foreach (var cpSprite in currentlySpawnedParts) cpSprite.init();
    }

    public void customizationUiInit()
    {
      foreach (var cpSprite in currentlySpawnedParts) cpSprite.customizationUiInit();
    }

    #endregion

    #region Internal

    /// <summary>
    /// FormerlySerializedAs keeps data saved under the old field name. The Tab attributes only
    /// group the fields in the inspector.
    /// </summary>
    [SerializeField, NotNull, Tab(EditorTab.Body), FormerlySerializedAs("bodyPlacement")] BodyPlacement _bodyPlacement;
    [SerializeField, NotNull, Tab(EditorTab.LeftWheel)] UnityOptionWheelPlacements _leftWheelPlacements;
    [SerializeField, NotNull, Tab(EditorTab.RightWheel)] UnityOptionWheelPlacements _rightWheelPlacements;
    public BodyPlacement bodyPlacement => _bodyPlacement;
    public UnityOptionWheelPlacements leftWheelPlacements => _leftWheelPlacements;
    public UnityOptionWheelPlacements rightWheelPlacements => _rightWheelPlacements;

    /// <summary>
    /// Unity's serializer does not handle open generic types, so this concrete subclass lets the
    /// wheel option appear and be saved in the inspector.
    /// </summary>
    [Serializable]
    public class UnityOptionWheelPlacements : UnityOption<WheelPlacements> { }

    /// <summary>
    /// ---------------------------------------------------
    /// Accesories
    /// ---------------------------------------------------
    /// </summary>
    
    [SerializeField, NotNull, Tab(EditorTab.Accesories)]
    [Help(HelpType.Info, "You can only select one type of accessory from a single group.")]
    [Collection("getAccessoryTypes")]
    AccessoryPlacementGroup[] _accessoryPlacementsGroups;

    /// <summary>
    /// Concrete, serializable form of the optional accessory default part. The constructor forwards
    /// an existing Option.
    /// </summary>
    [Serializable]
    public class UnityOptionAccessoryCarPartBinding : UnityOption<AccessoryPartBinding>
    {
      public UnityOptionAccessoryCarPartBinding(Option<AccessoryPartBinding> value) : base(value) { }
    }

    #region Placements

    /// <summary>
    /// Shared base for every placement. It holds an optional default color and exposes the default
    /// binding as an Option, whatever the concrete binding type.
    /// </summary>
    [Serializable]
    public abstract class Placement
    {
      public UnityOptionColorData defaultColor;
      public Option<ColorData> getDefaultColor => defaultColor.value;
      
      public abstract Option<CarPartBinding> defaultPartOpt { get; }
    }
    
    [Serializable]
    public class WheelPlacements : Placement
    {
      [NotNull, NonEmpty] public WheelPlacement[] wheelPlacements;
      [NotNull] public WheelPartBinding defaultPart;
      /// <summary>
      /// A wheel side's slot is described by the type of its default part alone.
      /// </summary>
      public CarPartSlot getSlot() => new CarPartSlot(defaultPart.type);

      public override Option<CarPartBinding> defaultPartOpt => defaultPart.some<CarPartBinding>();
    }

    [Serializable]
    public class WheelPlacement
    {
      [NotNull] public Transform position;
      public WheelOrder wheelOrder;

      public enum WheelOrder
      {
        OnTopOfBody, BehindBody
      }
    }

    [Serializable]
    public class BodyPlacement : Placement
    {
      [NotNull] public Transform placementSpot;
      [NotNull] public BodyPartBinding defaultPart;
      public CarPartSlot getSlot() => new CarPartSlot(defaultPart.type);

      public override Option<CarPartBinding> defaultPartOpt => defaultPart.some<CarPartBinding>();
    }

    /// <summary>
    /// One accessory group: an optional default part plus the accessory types it accepts, each with
    /// its own spots. The inspector help states that only one type per group may be chosen.
    /// </summary>
    [Serializable]
    public class AccessoryPlacementGroup : Placement
    {
      [NotNull] public UnityOptionAccessoryCarPartBinding defaultPart;
      [NotNull, NonEmpty] public Placement[] placements = emptyArray<Placement>();
      public Option<CarPartBindingWithColor<AccessoryPartBinding>> defaultPartWithColor => 
        defaultPart.value.map(p => CarPartBindingWithColor.a(p, getDefaultColor));

      [Serializable]
      public class Placement
      {
        [NotNull] public AccessoryType type;
        [NotNull, NonEmpty] public Transform[] placementSpots = emptyArray<Transform>();
      }

      /// <summary>
      /// Returns the spots of the first placement whose type equals the given type, or None when
      /// the group does not accept that type.
      /// </summary>
      public Option<IEnumerable<Transform>> placementSpots(AccessoryType type) =>
        placements.find(a => a.type == type).map<IEnumerable<Transform>>(a => a.placementSpots);

      /// <summary>
      /// The group's slot lists every accessory type the group accepts, in inspector order.
      /// </summary>
      public CarPartSlot getSlot() => 
        new CarPartSlot(placements.Select(a => a.type).ToArray());

      public override Option<CarPartBinding> defaultPartOpt =>
        defaultPart.value.map<CarPartBinding>(a => a);
    }
    #endregion
    #endregion


    /// <summary>
    /// Searches the body placement spot and its children for a component of type A.
    /// </summary>
    public Option<A> getBodyComponentOption<A>() where A : UnityEngine.Object
    { return bodyPlacement.placementSpot.GetComponentInChildrenOption<A>(); }

    /// <summary>
    /// Holds the running fade. It starts as an empty disposable, so the first Dispose in
    /// fadeAllSpritesAndSkeletons has nothing to stop.
    /// </summary>
    private IDisposable fadingCoroutine = emptyDisposable;

    public void OnDrawGizmosSelected()
    {
      var pos = transform.position;
      // Draws an 8-unit horizontal line centred on the object at the wheel bottom height.
      Gizmos.DrawLine(pos + new Vector3(-4, -WHEEL_BOTTOM), pos + new Vector3(4, -WHEEL_BOTTOM));
    }

    public void applyIconOffsetAndScale()
    {
      // The offset is scaled by the same factor as the sprites. Offset (1, 0.5) with factor 2
      // places the car at (2, 1).
      transform.localPosition = uiIconOffset * iconScaleFactor;
      applyIconScale();
    }

    /// <summary>
    /// Replaces the local scale outright, unlike init, which multiplies it.
    /// </summary>
    public void applyIconScale() => transform.localScale = Vector3.one * iconScaleFactor;

    /// <summary>
    /// Builds the spawner synchronously and applies it to this instance straight away.
    /// </summary>
    public void spawnCarParts(LoaderArgs args) => loadCarPartsSpawner(args)(this);

    /// <summary>
    /// Wraps LoaderArgs so part spawning can be loaded synchronously or asynchronously. Equality
    /// and the hash depend only on args, so two loaders built from equal args compare equal.
    /// </summary>
    public class Loader : ILoader<SpawnCarParts>, IEquatable<Loader>
    {
      readonly LoaderArgs args;
      public SpawnCarParts loadSync() => loadCarPartsSpawner(args);
      public Tpl<IAsyncOperation, Future<SpawnCarParts>> loadASync() => loadCarPartsSpawnerAsync(args);

      public Loader(LoaderArgs args)
      {
        this.args = args;
      }
      public override string ToString() => $"Loader(args: {args})";

      public override int GetHashCode()
      {
        var hash = 0;
        hash = hash * 397 ^ args.GetHashCode();
        return hash;
      }

      public bool Equals(Loader other) => args.Equals(other.args);
      public override bool Equals(object obj)
      {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        return obj is Loader && Equals((Loader) obj);
      }

      public static bool operator ==(Loader left, Loader right) => object.Equals(left, right);
      public static bool operator !=(Loader left, Loader right) => !object.Equals(left, right);
    }

    /// <summary>
    /// The inputs that decide what gets spawned: the chosen parts, an optional layer, and the
    /// material factory used for colors. Equality compares all three.
    /// </summary>
    public struct LoaderArgs : IEquatable<LoaderArgs>
    {
      public readonly PartsForSingleCar parts;
      public readonly Option<UnityLayer> layerOpt;
      public readonly ICarMaterialFactory carMaterialFactory;

      public LoaderArgs(PartsForSingleCar parts, Option<UnityLayer> layerOpt, ICarMaterialFactory carMaterialFactory)
      {
        this.parts = parts;
        this.layerOpt = layerOpt;
        this.carMaterialFactory = carMaterialFactory;
      }

      public override string ToString() => $"LoaderArgs(parts: {parts}, layerOpt: {layerOpt}, carMaterialFactory: {carMaterialFactory})";

      public override int GetHashCode()
      {
        var hash = 0;
        hash = hash * 397 ^ parts.GetHashCode();
        hash = hash * 397 ^ layerOpt.GetHashCode();
        // A null factory contributes 0 to the hash.
        hash = hash * 397 ^ (carMaterialFactory == null ? 0 : carMaterialFactory.GetHashCode());
        return hash;
      }

      public bool Equals(LoaderArgs other) =>
        parts.Equals(other.parts)
        && layerOpt.Equals(other.layerOpt)
        && carMaterialFactory.Equals(other.carMaterialFactory);

      public override bool Equals(object obj)
      {
        if (ReferenceEquals(null, obj)) return false;
        return obj is LoaderArgs && Equals((LoaderArgs) obj);
      }

      public static bool operator ==(LoaderArgs left, LoaderArgs right) => left.Equals(right);
      public static bool operator !=(LoaderArgs left, LoaderArgs right) => !left.Equals(right);
    }

    /// <summary>
    /// Pairs a deferred part spawn with its float orderInCar value. Equality compares both fields.
    /// </summary>
    private struct OrderedSpawner : IEquatable<OrderedSpawner>
    {
      public readonly float orderInCar;
      public readonly SpawnPart spawnPart;

      public OrderedSpawner(float orderInCar, SpawnPart spawnPart)
      {
        this.orderInCar = orderInCar;
        this.spawnPart = spawnPart;
      }

      public override string ToString() => $"OrderedSpawner(orderInCar: {orderInCar}, spawnPart: {spawnPart})";

      public override int GetHashCode()
      {
        var hash = 0;
        hash = hash * 397 ^ orderInCar.GetHashCode();
        hash = hash * 397 ^ (spawnPart == null ? 0 : spawnPart.GetHashCode());
        return hash;
      }

      public bool Equals(OrderedSpawner other) =>
        orderInCar.Equals(other.orderInCar)
        && spawnPart.Equals(other.spawnPart);

      public override bool Equals(object obj)
      {
        if (ReferenceEquals(null, obj)) return false;
        return obj is OrderedSpawner && Equals((OrderedSpawner) obj);
      }

      public static bool operator ==(OrderedSpawner left, OrderedSpawner right) => left.Equals(right);
      public static bool operator !=(OrderedSpawner left, OrderedSpawner right) => !left.Equals(right);
    }

    /// <summary>
    /// Spawns the loaded parts onto the CarSprites instance passed in.
    /// </summary>
    public delegate void SpawnCarParts(CarSprites spawnOn);

    /// <summary>
    /// Runs the generic spawner in the Future kind. Each part loader's async load is upcast into
    /// that kind, and the result is narrowed back to a Future. The async operation is returned too,
    /// so callers can track progress.
    /// </summary>
    [PublicAPI]
    public static Tpl<IAsyncOperation, Future<SpawnCarParts>> loadCarPartsSpawnerAsync(LoaderArgs args) =>
      loadCarPartsSpawner<Future.W>(
        loader => loader.loadASync().map2((Future<CarPartSprites> a) => a.upcast(default(HigherKind<Future.W, CarPartSprites>))),
        Monads.i, args
      ).map2<IAsyncOperation, HigherKind<Future.W, SpawnCarParts>, Future<SpawnCarParts>>(a => a.narrowK());

    /// <summary>
    /// Runs the same generic spawner in the Id kind. Each part loads immediately and is paired with
    /// ASyncOperationFake, and only the narrowed spawner is returned, so both paths share one
    /// implementation.
    /// </summary>
    [PublicAPI]
    public static SpawnCarParts loadCarPartsSpawner(LoaderArgs args) =>
      loadCarPartsSpawner<Id.W>(
        loader => t<IAsyncOperation, HigherKind<Id.W, CarPartSprites>>(ASyncOperationFake.instance, Id.a(loader.loadSync()).upcast(default(HigherKind<Id.W, CarPartSprites>))),
        Monads.i, args
      )._2.narrowK();

    private delegate IEnumerable<OrderedSpawner> SpawnersFor(CarSprites instance);

    private delegate CarPartSprites SpawnPart();

    /// <summary>
    /// Clones the prefab under placementSpot and zeroes its local position so it sits exactly on
    /// the spot. It then applies the optional per-axis scale multiplier, the optional layer to the
    /// whole hierarchy, and the binding's color when it has one.
    /// </summary>
    private static CarPartSprites spawnPart<Binding>(
      CarPartSprites spritesPrefab, CarPartBindingWithColor<Binding> partBinding, Transform placementSpot,
      Option<Vector3> customScaleMultiplier, Option<UnityLayer> layerOpt, ICarMaterialFactory carMaterialFactory
    ) where Binding : CarPartBinding
    {
      var cpSprite = spritesPrefab.clone(null, null, placementSpot);
      cpSprite.transform.localPosition = Vector3.zero;
      foreach (var scaleMultiplier in customScaleMultiplier) cpSprite.transform.localScale = cpSprite.transform.localScale.multiply(scaleMultiplier);
      foreach (var layer in layerOpt) cpSprite.gameObject.setLayerRecursively(layer);
      foreach (var color in partBinding.colorOpt) color.applyTo(cpSprite, carMaterialFactory);
      return cpSprite;
    }

    /// <summary>
    /// Affects only the wheel sides that have a WheelSprite.
    /// </summary>
    public void rotateWheels(float amount)
    {
      foreach (var sprite in leftWheelSprite) sprite.rotateWheelsInMenu(amount);
      foreach (var sprite in rightWheelSprite) sprite.rotateWheelsInMenu(amount);
    }

    public void inMenuUpdate() { foreach (var cpSprite in currentlySpawnedParts) cpSprite.inMenuUpdate(); }

    /// <summary>
    /// Destroys every part that still exists; Unity's bool conversion skips parts that were already
    /// destroyed. Destroy is used in play mode and DestroyImmediate in edit mode, since deferred
    /// Destroy does not run outside play mode. The list is then emptied.
    /// </summary>
    private void resetSprites()
    {
      foreach (var cpSprite in currentlySpawnedParts)
      { if (cpSprite) (Application.isPlaying ? (Action<UnityEngine.Object>)Destroy : DestroyImmediate)(cpSprite.gameObject); }
      currentlySpawnedParts = ImmutableList<CarPartSprites>.Empty;
    }

    /// <summary>
    /// Only ensures the WheelSprite components exist and does not call init on them, because no car
    /// is bound here. It then runs initUi for the parts.
    /// </summary>
    public void initWorldSelect()
    {
      leftWheelSprite = leftWheelOpt.value.map(go => go.EnsureComponent<WheelSprite>());
      rightWheelSprite = rightWheelOpt.value.map(go => go.EnsureComponent<WheelSprite>());
      initUi();
    }

    public void initUi()
    {
      foreach (var cpSprite in currentlySpawnedParts) cpSprite.initUi();
    }

    public void lateUpdate(
      bool wheelPositionsLocked, Option<Cars.assets.CarAudioPlayer> customAudio, BaseCar.DriveMode driveMode, int lastWheelCollision,
      bool rotateWheels = true
    )
    {
      // Exits while the component is inactive or before init has set car.
      if (!isActiveAndEnabled || car == null) return;
      
      // Passing rotateWheels false skips only the wheel sprites; the parts below are still
      // updated.
      if (rotateWheels)
      {
        foreach (var sprite in leftWheelSprite)
          sprite.onLateUpdate(wheelPositionsLocked);
        foreach (var sprite in rightWheelSprite)
          sprite.onLateUpdate(wheelPositionsLocked);
      }
      foreach (var cpSprite in currentlySpawnedParts)
        cpSprite.lateUpdate(car, customAudio, driveMode, lastWheelCollision);
    }

    /// <summary>
    /// Set only by init, and checked by lateUpdate before doing any work.
    /// </summary>
    private BaseCar car;
    [Tab(EditorTab.Misc)] public float iconScaleFactor = 1;
    [SerializeField, Tab(EditorTab.Misc), FormerlySerializedAs("iconOffset")] 
    [Help(HelpType.Info, "Used in car select screen to position the car inside a button.")]
    Vector2 _uiIconOffset;
    /// <summary>
    /// Optional wheel objects. init and initWorldSelect add a WheelSprite to each one if it is
    /// missing.
    /// </summary>
    [SerializeField, NotNull, Tab(EditorTab.Misc)] UnityOptionGameObject leftWheelOpt;
    [SerializeField, NotNull, Tab(EditorTab.Misc)] UnityOptionGameObject rightWheelOpt;
    [SerializeField, Tab(EditorTab.Misc), FormerlySerializedAs("uiDemoCarRect"), Help(HelpType.Info, "Used in car customization screen to position the car inside the demo platform.")]
    Rect _uiDemoCarRect = new Rect(-1, -1, 2, 2);

    public void fadeOut(float time)
    {
      fadeAllSpritesAndSkeletons(0, time);
    }

    public void fadeIn(float time)
    {
      fadeAllSpritesAndSkeletons(1, time);
    }

    /// <summary>
    /// Collects every SpriteRenderer and SkeletonAnimation in the children, inactive ones included.
    /// The start alpha comes from the first sprite renderer, or from the first skeleton when there
    /// are no renderers. With neither, nothing happens and any running fade continues. Otherwise
    /// the previous fade is disposed before the new one starts, so two fades never fight, and every
    /// element starts from that one alpha.
    /// </summary>
    private void fadeAllSpritesAndSkeletons(float targetAlpha, float time)
    {
      var sprArray = GetComponentsInChildren<SpriteRenderer>(true);
      var spinArray = GetComponentsInChildren<SkeletonAnimation>(true);

      var currentAlphaOpt = sprArray.get(0).map(a => a.color)
        || spinArray.get(0).map(a => a.Skeleton.GetColor());

      foreach (var currentAlpha in currentAlphaOpt)
      {
        fadingCoroutine.Dispose();

        // Start the fading coroutine
        fadingCoroutine = ASync.StartCoroutine(spriteAndSkeletonAlphaFade(sprArray, spinArray, currentAlpha.a, targetAlpha, time));
      }
    }

    /// <summary>
    /// Each frame adds deltaTime before interpolating, then yields until the next frame. Mathf.Lerp
    /// clamps its factor to 1, so the last frame lands exactly on the target. With time 0.5 and
    /// frames of 0.1, the steps are 0.2, 0.4 and so on of the way.
    /// </summary>
    private static IEnumerator spriteAndSkeletonAlphaFade(SpriteRenderer[] srArray, SkeletonAnimation[] spineArray, float @from, float to, float time)
    {
      var elapsedTime = 0f;
      while (elapsedTime <= time)
      {
        elapsedTime += Time.deltaTime;
        var alpha = Mathf.Lerp(@from, to, elapsedTime / time);
        foreach (var sr in srArray) sr.color = sr.color.withAlpha(alpha);
        foreach (var spine in spineArray) spine.skeleton.SetColor(spine.skeleton.GetColor().withAlpha(alpha));

        yield return null;
      }
    }
  }
}

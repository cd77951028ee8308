using System;
using Assets.Code.Cars.Customizable;
using Assets.Code.Models;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// Shows a car with the parts the player has chosen for it in the menus (e.g. a car select button): its sprites
  /// are spawned under <see cref="carParent"/>, drawn on <see cref="layerOffsetRef"/>'s sorting layer and hidden or
  /// shown by <see cref="showCarSprite"/>; only a display of high priority plays the car's menu animations.
  /// </summary>
  public class CarSpritesDisplay : MonoBehaviour, IMB_Update, IMB_OnDestroy {
    [NotNull, SerializeField] Transform _carParent;
    public Transform carParent => _carParent;

    public readonly IRxRef<LayerOffset> layerOffsetRef = RxRef.a(new LayerOffset(SortingLayers.Car, 0));
    public readonly IRxRef<bool> showCarSprite = RxRef.a(true);
    public readonly IRxRef<bool> highPriority = RxRef.a(true);

    Option<CarSprites> spritesOpt = Option<CarSprites>.None;
    readonly DisposableTracker carTracker = new DisposableTracker();

    public void setModel(CarsSkinModel car, CarMaterialFactory carMaterialFactory) =>
      setCarWithCurrentParts(car, carMaterialFactory);

    /// <summary>Shows the car, rebuilt each time its chosen parts change.</summary>
    public void setCarWithCurrentParts(CarsSkinModel car, CarMaterialFactory carMaterialFactory) {
      clear();
      var sprites = Instantiate(car.binding.sprites, _carParent, false);
      sprites.applyIconOffsetAndScale();
      spritesOpt = sprites.some();
      car.currentCarParts.parts.subscribe(carTracker, parts => {
        sprites.spawnCarParts(new CarSprites.LoaderArgs(parts, Layers.UI.some(), carMaterialFactory));
        sprites.initUi();
        applyLayerOffset(sprites, layerOffsetRef.value);
      });
      layerOffsetRef.subscribe(carTracker, offset => applyLayerOffset(sprites, offset));
      showCarSprite.subscribe(carTracker, show => sprites.gameObject.SetActive(show));
    }

    static void applyLayerOffset(CarSprites sprites, LayerOffset offset) {
      var order = offset.offset;
      foreach (var part in sprites.currentlySpawnedParts)
        order = part.remapSortingOrders(F.some((int) offset.layer), order);
    }

    public void Update() {
      if (!highPriority.value) return;
      foreach (var sprites in spritesOpt) sprites.inMenuUpdate();
    }

    void clear() {
      carTracker.Dispose();
      foreach (var sprites in spritesOpt) if (sprites) Destroy(sprites.gameObject);
      spritesOpt = Option<CarSprites>.None;
    }

    public void OnDestroy() => carTracker.Dispose();

    /// <summary>The sorting layer the car is drawn on and the order its lowest part starts at.</summary>
    public struct LayerOffset : IEquatable<LayerOffset> {
      public readonly SortingLayers layer;
      public readonly int offset;

      public LayerOffset(SortingLayers layer, int offset) {
        this.layer = layer;
        this.offset = offset;
      }

      public override string ToString() => $"LayerOffset(layer: {layer}, offset: {offset})";
      public override int GetHashCode() => ((int) layer * 397) ^ offset;
      public bool Equals(LayerOffset other) => layer == other.layer && offset == other.offset;
      public override bool Equals(object obj) => obj is LayerOffset other && Equals(other);
      public static bool operator ==(LayerOffset left, LayerOffset right) => left.Equals(right);
      public static bool operator !=(LayerOffset left, LayerOffset right) => !left.Equals(right);
    }
  }
}

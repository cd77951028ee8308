/*
 * A selectable car part list item with locked, unlock-with-coins and unlock-with-ad states, whose
 * part visuals come from a loader. Init lives as long as its backing component: it passes the
 * current LoaderData to a SingleItemLoader, destroys the old sprites whenever the loaded item
 * changes, and keeps the new prefab until tryInitElement clones it under the shadowed or big
 * visuals parent. Each RefreshInit binds one data set (loader, colour, price, state, ad
 * availability) to an Init, routes the three buttons to onClick, and calls reset on Dispose so the
 * Init can be bound again. Layers are refreshed once more after cloning so the new sprites get
 * matching sorting orders.
 */
using System;
using JetBrains.Annotations;
using Smooth.Dispose;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.ResourceReference;
using Assets.Code.Cars.Customizable;
using Assets.Code.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.CarCustomization {
  public class CarPartListItemSelect : CarPartListItemBase {
    [SerializeField, NotNull] RectTransform lockedGO;
    [SerializeField, NotNull] RectTransform lockedSelectedGO;
    [SerializeField, NotNull] RectTransform _unlockWithAdGO;
    [SerializeField, NotNull] RectTransform _visualsParentShadowed;
    [SerializeField, NotNull] RectTransform _visualsParentBig;

    [SerializeField, NotNull] UIClickForwarder _selectClick;
    [SerializeField, NotNull] UIClickForwarder _unlockWithCoins;
    [SerializeField, NotNull] UIClickForwarder _unlockWithAd;

    [SerializeField, NotNull] Text priceText;

    public class Init {
      public readonly CarPartListItemSelect backing;
      /// <summary>
      /// Both heights are read once in the constructor from the prefab layout; the no-ads height is
      /// the regular height minus the ad button's height, so 300 and 80 give 220.
      /// </summary>
      readonly float lockedSelectedRegularHeight;
      readonly float lockedSelectedNoAdsHeight;
      readonly CarMaterialFactory carMaterialFactory;

      /// <summary>
      /// A loaded prefab waiting to be cloned by tryInitElement; it is cleared right after cloning.
      /// </summary>
      Option<CarPartSpritesBase> spritesPrefabToInitialize;
      /// <summary>
      /// The clone that is currently in the hierarchy, used by the layer refresh and destroyed when
      /// the loaded item changes.
      /// </summary>
      Option<CarPartSpritesBase> currentSprites;
      readonly SingleItemLoader<CarPartSpritesBase> loader = new SingleItemLoader<CarPartSpritesBase>();
      readonly Subject<Unit> carPartSpritesInitiated = new Subject<Unit>();
      /// <summary>
      /// Starts empty; a RefreshInit sets it and reset clears it, and the subscription below passes
      /// it on to the loader.
      /// </summary>
      readonly IRxRef<Option<LoaderData>> currentLoader = RxRef.a(F.none<LoaderData>());

      public Init(
        CarPartListItemSelect backing,
        CarMaterialFactory carMaterialFactory
      ) {
        this.backing = backing;
        this.carMaterialFactory = carMaterialFactory;

        this.currentSprites = Option<CarPartSpritesBase>.None;
        this.spritesPrefabToInitialize = Option<CarPartSpritesBase>.None;

        lockedSelectedRegularHeight = backing.lockedSelectedGO.rect.height;
        lockedSelectedNoAdsHeight = lockedSelectedRegularHeight - backing._unlockWithAdGO.rect.height;

        // Tied to the backing game object rather than to one RefreshInit, so it lasts through
        // every rebinding.
        loader.itemState.subscribe(
          backing.gameObject,
          e => {
            var maybePrefab = e.rightValue;

            // Iterating an option runs at most once: the old clone is destroyed before the new
            // prefab, which may be none, is stored.
            foreach (var cps in currentSprites) {
              UnityEngine.Object.Destroy(cps.gameObject);
              this.currentSprites = Option<CarPartSpritesBase>.None;
            }
            this.spritesPrefabToInitialize = maybePrefab;
          }
        );

        // Only the loader inside the option is passed on, so clearing currentLoader also clears
        // the single item loader's loader.
        currentLoader.mapT(a => a.loader).subscribe(backing.gameObject, l => loader.currentLoader.value = l);
      }

      bool tryInitElement() {
        // Returns false while nothing is pending, so repeated calls do no work until a new prefab
        // arrives.
        if (this.spritesPrefabToInitialize.isNone)
          return false;

        var sprites = this.spritesPrefabToInitialize.__unsafeGetValue;

        // The prefab's shadow flag picks the parent, and only that parent is active.
        var uiShadow = sprites.enableUiShadow;
        backing._visualsParentShadowed.gameObject.SetActive(uiShadow);
        backing._visualsParentBig.gameObject.SetActive(!uiShadow);

        var parent = uiShadow ? backing._visualsParentShadowed : backing._visualsParentBig;

        var component = sprites.clone(parent: parent);
        this.currentSprites = component.some();

        // The clone is centred first, then scaled to fit its positioning rect inside the parent's
        // rect.
        component.transform.localPosition = Vector3.zero;
        RectScaleHelpers.fitRescaleUIElement(parent.rect, component.uiPositioningRect, component.transform);

        // Colour is applied only when both the loader data and its colour are present.
        foreach (var c in currentLoader.value.flatMap(a => a.maybeColorData))
          c.applyTo(component, this.carMaterialFactory);

        // Subscribers are told first; clearing the pending prefab afterwards makes the next call
        // return false.
        this.carPartSpritesInitiated.push(F.unit);
        this.spritesPrefabToInitialize = Option<CarPartSpritesBase>.None;
        return true;
      }

      void reset() {
        // Clearing the loader data also clears the single item loader through the mapping set up
        // in the constructor.
        currentLoader.value = F.none<LoaderData>();
        this.spritesPrefabToInitialize = Option<CarPartSpritesBase>.None;
        this.currentSprites = Option<CarPartSpritesBase>.None;
        backing.baseRect.localScale = Vector2.one;
      }

      /// <summary>
      /// Pairs a sprite loader with an optional colour; equality compares both parts.
      /// </summary>
      public struct LoaderData : IEquatable<LoaderData>
      {
        public readonly ILoader<CarPartSpritesBase> loader;
        public readonly Option<ColorData> maybeColorData;

        public LoaderData(ILoader<CarPartSpritesBase> loader, Option<ColorData> maybeColorData) {
          this.loader = loader;
          this.maybeColorData = maybeColorData;
        }

        public override string ToString() => $"LoaderData(loader: {this.loader}, maybeColorData: {this.maybeColorData})";

        public override int GetHashCode()
        {
            var hashCode = 0;

            // A null loader adds 0 to the hash.
            hashCode = (hashCode * 397) ^ (!ReferenceEquals(loader, null) ? loader.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ this.maybeColorData.GetHashCode();

            return hashCode;
        }

        public bool Equals(LoaderData other) => this.loader.Equals(other.loader) && this.maybeColorData.Equals(other.maybeColorData);

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;

            return obj is LoaderData && this.Equals((LoaderData)obj);
        }

        public static bool operator ==(LoaderData left, LoaderData right) => left.Equals(right);

        public static bool operator !=(LoaderData left, LoaderData right) => !left.Equals(right);
      }

      public class RefreshInit : CarPartListItemBase.RefreshInit {
        public readonly Init backingInit;
        public readonly CarPartListItemSelect backing;

        /// <summary>
        /// Set at the end of Dispose so callers can check whether this binding has ended.
        /// </summary>
        public bool isDisposed;

        public RefreshInit(
          IDisposable<Init> backingDisp,
          IAssetLoader<CarPartSpritesBase> loader,
          Option<ColorData> colorOpt,
          IRxVal<ButtonStateData> buttonState,
          IRxVal<bool> adAvailable,
          int price,
          Act<ButtonAction, RectTransform> onClick
        ) : base(backingDisp.value.backing) {
          backingInit = backingDisp.value;
          this.backing = backingInit.backing;

          // When ads are available the ad button is shown and the locked-selected panel uses the
          // full height; otherwise it shrinks by the ad button's height.
          adAvailable.subscribe(dt, available => {
            this.backing._unlockWithAdGO.gameObject.SetActive(available);
            this.backing.lockedSelectedGO.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
              available ? this.backingInit.lockedSelectedRegularHeight : this.backingInit.lockedSelectedNoAdsHeight);
          });

          // Storing new loader data starts the load chain through the Init's subscriptions.
          backingInit.currentLoader.value = new LoaderData(loader, colorOpt).some();

          dt.track(backingDisp);

          // Select clicks are ignored while the item is already selected; the buy buttons are
          // always forwarded with the base rect.
          this.backing._selectClick.onClick
              .filter(_ => !buttonState.value.isSelected)
              .subscribe(dt, _ => onClick.Invoke(ButtonAction.Select, this.backing.baseRect));
          this.backing._unlockWithCoins.onClick.subscribe(dt, _ => onClick.Invoke(ButtonAction.BuyWithCoins, this.backing.baseRect));
          this.backing._unlockWithAd.onClick.subscribe(dt, _ => onClick.Invoke(ButtonAction.BuyWithAd, this.backing.baseRect));
          // Sprites are cloned after init has already set the layers, so the layers are applied
          // again each time a clone is made.
          backingInit.carPartSpritesInitiated
              .subscribe(dt, _ => refreshLayers(buttonState.value));

          this.backing.priceText.text = price.ToString();
          // init runs last so the first state it handles sees the buttons and price already set.
          init(buttonState);
        }

        public bool tryInitElement() => backingInit.tryInitElement();

        protected override void setButtonState(ButtonStateData bsd) {
          base.setButtonState(bsd);

          // One locked overlay at most: a locked, unselected item shows lockedGO, and a locked,
          // selected item shows lockedSelectedGO.
          backing.lockedGO.gameObject.SetActive(!bsd.isUnlocked && !bsd.isSelected);
          backing.lockedSelectedGO.gameObject.SetActive(!bsd.isUnlocked && bsd.isSelected);
        }

        protected override void refreshLayers(ButtonStateData stateData) {
          base.refreshLayers(stateData);

          // The sprites are remapped to the visuals layer one order above its canvas, so an
          // orderInLayer of 5 puts them at 6.
          foreach (var sprites in backingInit.currentSprites) {
            var sl = stateData.isSelected ? backing.selectedVisualsLayer : backing.visualsLayer;
            sprites.remapSortingOrders(sl.sortingLayer.some(), sl.orderInLayer + 1);
          }
        }

        public override void Dispose() {
          // The base dispose resets scale and ends subscriptions, including the tracked backing
          // disposable; the Init is reset afterwards so it can be bound again.
          base.Dispose();
          backingInit.reset();
          isDisposed = true;
        }
      }
    }

    /// <summary>
    /// Tells onClick which of the three buttons was pressed.
    /// </summary>
    public enum ButtonAction {
      Select, BuyWithCoins, BuyWithAd,
    }
  }
}

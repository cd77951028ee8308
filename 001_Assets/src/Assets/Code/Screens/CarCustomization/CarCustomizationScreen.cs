/*
 * Runs the car customization screen: it spawns a preview car, builds tabbed, scrolling lists of
 * the parts that fit that car, and keeps the chosen parts in one reactive value that the preview,
 * the list items and the reset button all follow. Init is built once from the scene bindings and
 * holds the item pools and the panel slide-in tween. RefreshInit is built on top of an Init for
 * one car; it wires the tabs, the buttons and an optional first-run tutorial, and releases
 * everything through its DisposableTracker. Part clicks change the shared selection and push
 * reevaluateLayout so that every item state is recomputed. A session ends through
 * selectionCompleted, and coin purchases leave through unlockPartWithCoins.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.Code.UI;
using Assets.Code.Utils;
using Assets.modules.screen_controller;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Components.gradient;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.ResourceReference;
using com.beltelor.TLPLib.Tween;
using com.beltelor.TLPLib.Tween.fun_tween;
using com.beltelor.TLPLib.Utilities;
using Smooth.Dispose;
using unity_setting_handles;


namespace Assets.Code.Screens.CarCustomization {
  /// <summary>
  /// MonoBehaviour that only holds the scene references the screen logic needs, and forwards
  /// Unity's LateUpdate as an observable event.
  /// </summary>
  public class CarCustomizationScreen :
    MonoBehaviour,
    IMB_LateUpdate
  {
    [SerializeField, NotNull] private UIClickForwarder confirmButton;
    [SerializeField, NotNull] private UIClickForwarder playButton;
    [SerializeField, NotNull] private UIClickForwarder resetButton;
    [SerializeField, NotNull] private UIClickForwarder randomizeButton;
    [SerializeField, NotNull] private AnimatedToggleBinding accessoriesButton;
    [SerializeField, NotNull] private AnimatedToggleBinding wheelsButton;
    [SerializeField, NotNull] private AnimatedToggleBinding bodyButton;
    [SerializeField, NotNull] private AnimatedToggleBinding characterButton;
    [SerializeField, NotNull] private AnimatedToggleBinding visualEffectsButton;
    [SerializeField, NotNull] private CarPartListItemSelect partLayoutItemPrefab;
    [SerializeField, NotNull] private CarPartListItemSelect tutorialFreeItemPrefab;
    [SerializeField, NotNull] private CarPartListItemRemove removeLayoutItemPrefab;
    [SerializeField, NotNull] private VerticalLayoutSeparator separatorPrefab;
    [SerializeField, NotNull] private DynamicVerticalLayout partsLayout;
    [SerializeField, NotNull] private Text carTitle;
    [SerializeField, NotNull] private RectTransform carDisplayParent;
    [SerializeField, NotNull] private RectTransform _tutorialHole1;
    [SerializeField, NotNull] private RectTransform _tutorialHole2;
    [SerializeField, NotNull] private GameObject loadingSpinner;
    [SerializeField, NotNull] private GameObject _carShadow;
    [SerializeField, NotNull] private Transform bgParent;
    [SerializeField, NotNull] private Transform mainPanel;
    [SerializeField, NotNull] private Transform bottomButtonsParent;
    [SerializeField, NotNull] private CarPartListItemSounds carPartListItemSounds;
    [SerializeField, NotNull] private ToggleBinding resetButtonToggle;
    [SerializeField, NotNull] private Image tint;
    [SerializeField, NotNull] private GradientSimple carTitleGradient;
    [SerializeField, NotNull] private AnimationCurve mainPanelPopAnimCurve;
    [SerializeField, NotNull] private TransformPrefab _tutorialHandPrefab;

    /// <summary>
    /// Developer override for showing the tutorial. None means the config decides; Some replaces
    /// the config value. It is lazy so that the player pref is only read when it is first used.
    /// </summary>
    private static readonly LazyVal<PrefVal<Option<bool>>> devForceTutorial =
      F.lazy(() =>
        PrefVal.player.opt<bool>(
          $"{nameof(CarCustomizationScreen)}_{nameof(devForceTutorial)}",
          Option<bool>.None, SerializedRW.boolean
        )
      );
    /// <summary>
    /// Set once the tutorial has been completed, so that it is not shown again.
    /// </summary>
    private static readonly LazyVal<PrefVal<bool>> tutorialWatched =
      F.lazy(() =>
        PrefVal.player.boolean("customization-tutorial-watched", false)
      );

    /// <summary>
    /// Registers both tutorial prefs as toggles each time the debug console is shown, so they can
    /// be flipped at runtime.
    /// </summary>
    static CarCustomizationScreen() {
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor(nameof(CarCustomizationScreen));
        registrar.registerBools(
          "Tutorial used", devForceTutorial.strict, null
        );
        registrar.registerBools(
          "Tutorial watched", tutorialWatched.strict, null
        );
      };
    }

    /// <summary>
    /// Pushed every frame. RefreshInit subscribes to it for deferred list-item setup and for the
    /// preview car's per-frame update.
    /// </summary>
    public void LateUpdate() => onLateUpdate.push(F.unit);
    private readonly Subject<Unit> onLateUpdate = new Subject<Unit>();

    /// <summary>
    /// Screen-level state built once from the bindings: item pools, tab buttons, the shared panel
    /// tween and the coin-unlock channel. RefreshInit builds on top of it for one car.
    /// </summary>
    public class Init : DefaultScreen {
      private readonly CarCustomizationScreen backing;
      private readonly RewardedAds ads;

      public com.beltelor.TLPLib.Reactive.IObservable<UnlockPartData> unlockPartWithCoins =>
        _unlockPartWithCoins;
      // We don't want to expose a Subject, since somebody might cast it to an IPush and an IObservable
      // Isn't ideal though, but we're too lazy to make copies of observables that do nothing.
      private readonly Subject<UnlockPartData> _unlockPartWithCoins;

      /// <summary>
      /// Every tab button in one array, so that all of them can be hidden before RadioGroup shows
      /// the ones that are used.
      /// </summary>
      private readonly ImmutableArray<AnimatedToggleBinding> allToggleButtons;
      private readonly LORVARELAnalytics analytics;
      private readonly GameObjectPool<VerticalLayoutSeparator> separatorPool;
      private readonly GameObjectPool<CarPartListItemSelect.Init> partLayoutItemPool;
      private readonly GameObjectPool<CarPartListItemRemove> removePartItemPool;
      private readonly CarMaterialFactory carMaterialFactory;
      /// <summary>
      /// Slides the main panel in from 650 units to its left over 0.4 seconds. It is shared by tab
      /// switches, the tutorial and the opening animation.
      /// </summary>
      private readonly TweenTimelineElement mainPanelPopAnimation;

      public readonly CarCustomizationCfg cfg;

      /// <summary>
      /// Hides every tab, including the tabs that have no content. RadioGroup then reactivates only
      /// the tabs that have a TabInit.
      /// </summary>
      private void disableAllTabButtons() {
        foreach (var carPartTabButton in allToggleButtons)
          carPartTabButton.gameObject.SetActive(false);
      }

      public Init(
        CarCustomizationScreen backing, RewardedAds ads, CarCustomizationCfg cfg,
        LORVARELAnalytics analytics, CarMaterialFactory carMaterialFactory
      ) : base(ScreensEnum.CarCustomization) {
        this._unlockPartWithCoins = new Subject<UnlockPartData>();
        this.backing = backing;
        this.ads = ads;
        this.cfg = cfg;
        this.analytics = analytics;
        this.carMaterialFactory = carMaterialFactory;

        // The start point is taken from the panel's local position at construction time. The tween
        // therefore always returns the panel to where it was when Init was built.
        mainPanelPopAnimation = Tweener.tweenLocalPositionFrom(
          backing.mainPanel,
          backing.mainPanel.localPosition + Vector3.left * 650,
          new Ease(backing.mainPanelPopAnimCurve.Evaluate),
          0.4f
        );
        allToggleButtons = ImmutableArray.Create(
          backing.accessoriesButton,
          backing.bodyButton,
          backing.wheelsButton,
          backing.characterButton,
          backing.visualEffectsButton
        );

        // Pools whole item controllers rather than bare prefabs. The second argument tells the
        // pool which GameObject to toggle for each pooled controller.
        partLayoutItemPool = GameObjectPool.a(GameObjectPool.Init<CarPartListItemSelect.Init>.noReparenting(
          "list item pool",
          () => new CarPartListItemSelect.Init(
            backing.partLayoutItemPrefab.clone(),
            carMaterialFactory
          )
        ), init => init.backing.gameObject);

        removePartItemPool = GameObjectPool.a(GameObjectPool.Init<CarPartListItemRemove>.noReparenting(
          "remove item pool",
          () => backing.removeLayoutItemPrefab.clone()
        ));

        separatorPool = GameObjectPool.a(GameObjectPool.Init<VerticalLayoutSeparator>.noReparenting(
          "separator pool",
          () => backing.separatorPrefab.clone()
        ));
      }

      public override GameObject gameObject => backing.gameObject;
      public override bool backButtonEnabled => false;

      /// <summary>
      /// Never recorded in history, so navigating away does not bring this screen back.
      /// </summary>
      public override bool recordInHistory(IScreen<ScreensEnum> nextScreen) => false;

      /// <summary>
      /// Time budget per frame for finishing list items in LateUpdate; any work left over carries
      /// to the next frame.
      /// </summary>
      private static readonly Duration PART_INIT_FRAME_THRESHOLD = DurationExts.milli(10);
      /// <summary>
      /// Session for one car. It owns the reactive selection, the preview sprites, the tab panels
      /// and the tutorial, and everything it subscribes to is tracked in dt.
      /// </summary>
      public class RefreshInit : ForwardedScreen<Init>, GameUsableScreen, IScreenWithCoinsView {
        /// <summary>
        /// Row height shared by part items, remove items and the trailing padding element of each
        /// panel.
        /// </summary>
        private const float PART_LAYOUT_ITEM_HEIGHT = 150;
        private static readonly Percentage PART_LAYOUT_ITEM_WIDTH = new Percentage(0.25f);

        public readonly DisposableTracker dt = new DisposableTracker();
        private readonly CarsSkinModel car;
        private readonly GameCoinsModel coinsModel;
        private readonly IRxVal<bool> adAvailable;
        /// <summary>
        /// Completes with the selected parts. goToPlay is true only when the play button triggered
        /// it; a back press and the confirm button both give false.
        /// </summary>
        public readonly Future<CustomizationResult> selectionCompleted;
        /// <summary>
        /// The single source of truth for the car's parts. Every tab writes to it, and the preview
        /// reloads each time it changes.
        /// </summary>
        private readonly IRxRef<PartModelsForSingleCar> selectedCarParts;
        private readonly FittingPartsData fittingPartData;
        private readonly IRxVal<bool> isEverythingInGameUnlocked;
        private readonly CarSprites spawnedCar;

        private readonly Option<CarCustomizationGarageBinding> garageBg;
        /// <summary>
        /// Gates both the coins view and back handling. It is false while the tutorial or the
        /// opening animation runs.
        /// </summary>
        private readonly IRxRef<bool> coinsAndBackPressEnabled = RxRef.a(true);
        private readonly Subject<Unit> backPressed = new Subject<Unit>();
        /// <summary>
        /// Items placed by the layout that still need their element initialised. They are drained
        /// under a time budget in LateUpdate.
        /// </summary>
        private readonly Queue<CarPartListItemSelect.Init.RefreshInit> placedPartItemContainers =
          new Queue<CarPartListItemSelect.Init.RefreshInit>();

        /// <summary>
        /// Counts RefreshInit constructions across all instances. The garage intro animation only
        /// plays while this is at most 1.
        /// </summary>
        static int refreshCount;

        /// <summary>
        /// Advanced by reference on every random draw.
        /// </summary>
        private Rng rng;
        /// <summary>
        /// Pushed after any change that affects item highlights; every item's button state is
        /// recomputed from it.
        /// </summary>
        private readonly Subject<Unit> reevaluateLayout = new Subject<Unit>();
        /// <summary>
        /// Left holds a highlighted part, Right holds a part type whose remove item is highlighted,
        /// and None means nothing is highlighted.
        /// </summary>
        private Option<Either<CarPartModel, CarPartType>> currentlySelectedPart;

        private CarCustomizationScreen binding => backing.backing;

        public IRxVal<bool> coinsViewEnabled => coinsAndBackPressEnabled;
        public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.some<IScreenWithCoinsView>(this);

        public RefreshInit(
          Init backing, CarsSkinModel car, PartsForSingleCar initialParts, CarSprites spritesPrefab,
          FittingPartsData fittingPartData, IRxVal<bool> isEverythingInGameUnlocked,
          CustomizationBackgroundData backgroundData
        ) : base(backing) {
          this.car = car;
          this.fittingPartData = fittingPartData;
          this.isEverythingInGameUnlocked = isEverythingInGameUnlocked;
          refreshCount++;
          binding.tint.gameObject.SetActive(false);
          var carPartsCfg = backing.cfg.partUnlocksForAllCarsCfg;

          // The background copy is only created when the data supplies one. Destroying it is
          // tracked in dt so that it goes away with the session.
          garageBg = backgroundData.customizationScreenBackground.value.map(bg => {
            var bgInst = Instantiate(bg, binding.bgParent);
            dt.track(new Subscription(() => Destroy(bgInst.gameObject)));
            return bgInst;
          });
          binding._carShadow.SetActive(backgroundData.showCustomizationShadow);

          adAvailable = backing.ads.rewardedAdAvailable;

          binding.carTitle.text = car.binding.title;
          selectedCarParts = RxRef.a(initialParts.createModels(carPartsCfg));
          spawnedCar = createSprites(spritesPrefab);
          // Back presses, confirm clicks and play clicks are merged into one stream. Each event is
          // paired with the selection current at that moment.
          this.selectionCompleted = backPressed
            .join(binding.confirmButton.onClick)
            .map(_ => false)
            .join(binding.playButton.onClick.map(_ => true))
            .map(goToPlay => new CustomizationResult(selectedCarParts.value, goToPlay))
            .toFuture();

          // The defaults come from the spawned car prefab. createSprites must therefore run before
          // this line.
          var defaultCarParts = spawnedCar.defaultCarParts().createModels(carPartsCfg);
          var allDefaultModels = defaultCarParts.allModels.strict;
          var allDefaultParts = allDefaultModels.all.strict;
          var currentLayout = Option<DynamicVerticalLayout.Init>.None;

          // Disposes whichever tab layout is current when the session ends.
          dt.track(new Subscription(() => {
            foreach (var layout in currentLayout) layout.Dispose();
          }));

          // Swaps the visible tab panel. The slide-in only plays when a previous panel is
          // replaced; the first panel is animated by runAnimations or by the tutorial.
          void setLayout(DynamicVerticalLayout.Init layout) {
            foreach (var current in currentLayout) {
              backing.mainPanelPopAnimation.managed().play(true);
              current.Dispose();
            }
            currentLayout = layout.some();
          }

          // Left selects an accessory, Right only clears a slot. Selected accessories that fit the
          // slot are removed first, and then the new one is added. For example, if a slot holds
          // both hats and helmets, choosing a helmet drops the current hat. When the type has no
          // slot, the selection stays unchanged.
          void selectAccessory(Either<CarPartModel<AccessoryPartBinding>, CarPartType> selection) {
            var slots = fittingPartData.accessorySlots.getSlotForType(
              selection.fold(model => model.binding.type, a => a)
            );
            foreach (var slot in slots) {
              var newAccessorySelection =
                selectedCarParts.value.accessories.Where(a => !slot.canFit(a.binding.type));
              foreach (var accessory in selection.leftValue)
                newAccessorySelection = newAccessorySelection.Concat(accessory);
              selectedCarParts.value = selectedCarParts.value.withAccessories(newAccessorySelection.ToImmutableHashSet());
            }
          }

          // Turns the fitting parts of the groups bound to one tab into list data. Default parts
          // are always usable; every other part follows its unlock state reactively.
          TabData createTabData<Binding>(
            CarPartSelectionTab tab,
            IDictionary<CarPartType, ImmutableHashSet<CarPartModel<Binding>>> fittingParts,
            ImmutableHashSet<CarPartModel<Binding>> defaultParts,
            AnimatedToggleBinding boundButton, Action<CarPartModel<Binding>> setPart,
            Option<PartGroupFns> groupFns
          ) where Binding : CarPartBinding {
            // Sets the part and plays the sound for its type.
            void selectPart(CarPartModel<Binding> part) {
              setPart(part);
              binding.carPartListItemSounds.getSoundForSetCarPart(part.binding.type).play(1);
            }

            return new TabData(
              fittingParts.Where(a => a.Key.selectionTab == tab)
                .Select(group => new CarPartLayoutDataGroup(
                  group.Key,
                  group.Value.Select(part =>
                    defaultParts.Contains(part)
                      ? new CarPartData(part, RxVal.cached(true), () => selectPart(part))
                      : new CarPartData(
                        part, part.isUsableRx(car, allDefaultParts, isEverythingInGameUnlocked),
                        () => selectPart(part)
                      )
                  ).ToImmutableList(),
                  groupFns
                )).ToImmutableList(),
              boundButton
            );
          }

          // create panels
          var removablePartFns = new PartGroupFns(
            t => selectAccessory(new Either<CarPartModel<AccessoryPartBinding>, CarPartType>(t)),
            t => {
              var opt = fittingPartData.accessorySlots.getSlotForType(t);
              return opt.exists(slot =>
                selectedCarParts.value.accessories.Any(model =>
                  slot.types.Contains(model.binding.type)
                )
              );
            }
          ).some();

          TabData accessoryTabData = createTabData<AccessoryPartBinding>(
            CarPartSelectionTab.Accessories, fittingPartData.accessories,
            defaultCarParts.allModels.strict.accessoryPartModels, binding.accessoriesButton,
            m => selectAccessory(new Either<CarPartModel<AccessoryPartBinding>, CarPartType>(m)), removablePartFns
          );
          // Tabs whose groups would all be hidden get no TabInit, so their button is never shown.
          var accessoryTabInit = createTabInit(accessoryTabData, () => setLayout(initPanel(accessoryTabData)));

          // The same wheel model goes on both sides, and only on the sides where the car has wheel
          // placements.
          TabData wheelTabData = createTabData<WheelPartBinding>(
            CarPartSelectionTab.Wheels, fittingPartData.wheels,
            defaultCarParts.allModels.strict.wheelPartModels, binding.wheelsButton, partModel =>
              selectedCarParts.value = selectedCarParts.value.withWheels(
                spawnedCar.rightWheelPlacements.value.map(_ =>
                  partModel
                ),
                spawnedCar.leftWheelPlacements.value.map(_ =>
                  partModel
                )
              ),
            Option<PartGroupFns>.None
          );
          var wheelTabInit = createTabInit(wheelTabData, () => setLayout(initPanel(wheelTabData)));

          TabData bodyTabData = createTabData<BodyPartBinding>(
            CarPartSelectionTab.Body, fittingPartData.bodies,
            defaultCarParts.allModels.strict.bodyPartModels, binding.bodyButton,
            selection => selectedCarParts.value = selectedCarParts.value.withBody(selection),
            Option<PartGroupFns>.None
          );
          var bodyTabInit = createTabInit(bodyTabData, () => setLayout(initPanel(bodyTabData)));

          // Character and visual effects draw from the same accessory pool as the accessories tab.
          // createTabData splits the pool by each type's selection tab.
          TabData characterTabData =
            createTabData<AccessoryPartBinding>(
              CarPartSelectionTab.Character, fittingPartData.accessories,
              defaultCarParts.allModels.strict.accessoryPartModels, binding.characterButton,
              m => selectAccessory(new Either<CarPartModel<AccessoryPartBinding>, CarPartType>(m)), removablePartFns
            );
          var characterTabInit = createTabInit(characterTabData, () => setLayout(initPanel(characterTabData)));

          TabData vfxTabData =
            createTabData<AccessoryPartBinding>(
              CarPartSelectionTab.VisualEffects, fittingPartData.accessories,
              defaultCarParts.allModels.strict.accessoryPartModels, binding.visualEffectsButton,
              m => selectAccessory(new Either<CarPartModel<AccessoryPartBinding>, CarPartType>(m)), removablePartFns
            );
          var vfxTabInit = createTabInit(vfxTabData, () => setLayout(initPanel(vfxTabData)));

          // Tabs without a TabInit are dropped. The remaining order decides which tab is opened
          // first.
          var tabInits = ImmutableArray.ToImmutableArray(
            new[] {
              wheelTabInit, accessoryTabInit, characterTabInit, vfxTabInit, bodyTabInit
            }.collect(a => a)
          );

          // Picks one random group of the given type, then picks a random unlocked part from it.
          Option<CarPartModel<B>> randomUnlockedPart<B>(
            IDictionary<CarPartType, ImmutableHashSet<CarPartModel<B>>> groups
          ) where B : CarPartBinding =>
            groups.ToImmutableList().random().flatMap(kv =>
              getRandomUnlockedPart(kv.Key, kv.Value, allDefaultParts)
            );

          // Builds a full random car from unlocked parts. It gives up with only a log entry when
          // no body can be picked.
          void randomize() {
            var randomBodyOpt = randomUnlockedPart(fittingPartData.bodies);
            if (randomBodyOpt.isNone) {
              Log.d.error($"{nameof(randomBodyOpt)} is none. This should not happen");
            }
            else {
              var randomBody = randomBodyOpt.get;
              var randomWheel = randomUnlockedPart(fittingPartData.wheels);
              var randomAccessories = fittingPartData.accessories.collect(kv =>
                getRandomUnlockedPart(kv.Key, kv.Value, allDefaultParts)
              );
              // Keeps at most one accessory per slot, picked at random among the candidates for
              // that slot. Types with no slot share the None key, so only one of them survives.
              var accessories = randomAccessories
                .GroupBy(model => fittingPartData.accessorySlots.getSlotForType(model.binding.type))
                .collect(slotGroup => slotGroup.ToArray().random())
                .ToImmutableHashSet();
              selectedCarParts.value = new PartModelsForSingleCar(
                randomBody,
                spawnedCar.rightWheelPlacements.value.flatMap(_ => randomWheel),
                spawnedCar.leftWheelPlacements.value.flatMap(_ => randomWheel),
                accessories
              );
              // Clears the highlight, because the highlighted part may no longer be on the car.
              currentlySelectedPart = Option<Either<CarPartModel, CarPartType>>.None;
              reevaluateLayout.push(F.unit);
            }
          }

          // Runs after the tutorial, or straight away when there is none. RadioGroup needs at
          // least one tab, because First throws on an empty array.
          void setupTabs() {
            backing.disableAllTabButtons();
            dt.track(new RadioGroup(tabInits, tabInits.First()));

            binding.resetButton.onClick.subscribe(dt, _ => {
              selectedCarParts.value = defaultCarParts;
              currentlySelectedPart = Option<Either<CarPartModel, CarPartType>>.None;
              reevaluateLayout.push(F.unit);
            });
            // The reset button is enabled only while the selection differs from the defaults.
            selectedCarParts.map(a => a == defaultCarParts)
              .subscribe(dt, isDefault => binding.resetButtonToggle.setEnabled(!isDefault));

            binding.randomizeButton.onClick.subscribe(dt, _ => randomize());
          }

          // Shown when it is enabled by the override, or else by the config, and it has not been
          // watched yet.
          var showTutorial = devForceTutorial.strict.value.getOrElse(
            backing.cfg.showCustomizationTutorial
          ) && !tutorialWatched.strict.value;

          binding._tutorialHole1.gameObject.SetActive(showTutorial);
          binding._tutorialHole2.gameObject.SetActive(showTutorial);
          // Completes with false when no locked part exists. In that case the tutorial is not
          // marked as watched and the normal opening animation runs instead.
          if (showTutorial)
            runTutorial(ImmutableArray.Create(
              wheelTabData, accessoryTabData, characterTabData, vfxTabData, bodyTabData
            )).onComplete(watched => {
              setupTabs();
              if (watched) tutorialWatched.strict.value = true;
              else runAnimations();
            });
          else {
            setupTabs();
            runAnimations();
          }

          // Finishes placed items in FIFO order until 10 ms have passed. An item that cannot
          // initialise yet stops the loop, so the items behind it wait for the next frame.
          // Disposed items are simply dropped.
          binding.onLateUpdate.subscribe(dt, _ => {
            var start = DateTime.Now;
            while (placedPartItemContainers.Count > 0) {
              if ((DateTime.Now - start).TotalMilliseconds > PART_INIT_FRAME_THRESHOLD.millis) return;
              var container = placedPartItemContainers.Peek();
              if (container.isDisposed || container.tryInitElement())
                placedPartItemContainers.Dequeue();
              else return;
            }
          });
        }

        /// <summary>
        /// Spawns the preview car under the display parent and rescales the parent so the car fits,
        /// aligned to the bottom. It reloads the car's parts on every selection change, and on
        /// dispose it destroys the car and restores the parent's scale.
        /// </summary>
        private CarSprites createSprites(CarSprites prefab) {
          var rectTransform = binding.carDisplayParent;
          var originalScale = rectTransform.localScale;

          var sprites = Instantiate(prefab, rectTransform, false);
          // Nasty, but up to this point sprites has not recieved concrete wheel placements yet
          // We just want to initialize them, so we need to get them initialized so
          // static constructors can kick in, otherwise we get garbage values for wheels
          // once we .createModels inside the UI controller
          touchWheelPlacements(a => a.leftWheelPlacements);
          touchWheelPlacements(a => a.rightWheelPlacements);
          sprites.transform.localPosition = Vector3.zero;
          RectScaleHelpers.fitRescaleUIElement(rectTransform.rect, sprites.uiDemoCarRect, rectTransform, RectScaleHelpers.Alignment.Bottom);

          // The spinner covers the gap between a selection change and the end of the async load of
          // the new parts.
          selectedCarParts.subscribe(dt, p => {
            binding.loadingSpinner.gameObject.SetActive(true);
            CarSprites.loadCarPartsSpawnerAsync(new CarSprites.LoaderArgs(
              p.partsForSingleCar(),
              // UISprite uses UI layer
              Layers.UI.some(), backing.carMaterialFactory
            ))._2.onComplete(spawnCarParts => {
              spawnCarParts(sprites);
              binding.loadingSpinner.gameObject.SetActive(false);
              sprites.customizationUiInit();
            });
          });

          dt.track(Smooth.Dispose.Disposable<Unit>.Borrow(F.unit, _ => {
            Destroy(sprites.gameObject);
            rectTransform.localScale = originalScale;
          }));
          binding.onLateUpdate.subscribe(dt, _ => sprites.inMenuUpdate());

          return sprites;
        }

        private static void touchWheelPlacements(Func<CarSprites, CarSprites.UnityOptionWheelPlacements> getter) { }

        /// <summary>
        /// Random usable part from one group. For removable types the range's upper bound equals
        /// the array length, and a draw equal to the length means leave empty. For example, 3
        /// usable parts give a range of (0, 3), and a draw of 3 returns None. For non-removable
        /// types the bound is the length minus 1. Returns None when nothing is usable.
        /// </summary>
        private Option<CarPartModel<Binding>> getRandomUnlockedPart<Binding>(
          CarPartType type, ImmutableHashSet<CarPartModel<Binding>> group,
          IImmutableSet<CarPartModel> allDefault
        ) where Binding : CarPartBinding {
          var usableParts = group.Where(a => a.isUsable(car, allDefault, isEverythingInGameUnlocked)).ToArray();
          if (usableParts.isEmpty()) return Option<CarPartModel<Binding>>.None;
          var range = new com.beltelor.TLPLib.Data.Range(0, usableParts.Length - (type.removable ? 0 : 1));
          var idx = rng.nextIntInRange(range, ref rng);
          return idx == usableParts.Length
            ? Option<CarPartModel<Binding>>.None
            : F.some(usableParts[idx]);
        }

        /// <summary>
        /// Keeps exactly one tab button enabled. Clicking a tab runs its onSelect, which builds
        /// that tab's panel, but only when a different tab was selected before.
        /// </summary>
        private class RadioGroup : IDisposable {
          private readonly ImmutableArray<TabInit> buttonData;
          private TabInit selected;
          private readonly DisposableTracker dt = new DisposableTracker();

          public RadioGroup(
            ImmutableArray<TabInit> buttonData,
            TabInit initial
          ) {
            this.buttonData = buttonData;
            foreach (var data in buttonData) {
              var button = data.button;
              button.gameObject.SetActive(true);
              button.uiClick.subscribe(dt, _ => refreshButtons(data));
            }
            refreshButtons(initial);
          }

          private void refreshButtons(TabInit clicked) {
            // A repeat click on the selected tab does nothing, so its panel is not rebuilt.
            if (selected == clicked) return;
            clicked.onSelect();
            foreach (var data in buttonData) {
              var isEnabled = data == clicked;
              data.button.setEnabled(isEnabled);
            }
            selected = clicked;
          }

          public void Dispose() => dt.Dispose();
        }

        /// <summary>
        /// Finds the first tab whose first group contains a locked part. It returns that part, up
        /// to 3 parts that are already usable to show next to it, and the tab. Only the first group
        /// of each tab is checked.
        /// </summary>
        private static Option<Tpl<CarPartData, IEnumerable<CarPartData>, TabData>> findTutorialItem(
          IEnumerable<TabData> tabs
        ) =>
          tabs.collectFirst(tabData =>
            tabData.groups.headOption().flatMap(a => {
              var (usableParts, lockedParts) =
                a.dataGroup.partition(partData => partData.usable.value);
              return lockedParts.headOption().map(h =>
                F.t(h, usableParts.Take(3), tabData)
              );
            })
          );

        /// <summary>
        /// The future is taken from onEnd before playing, so that an end fired during play is not
        /// missed.
        /// </summary>
        private static Future<A> playToFuture<A>(TweenManager m, A a) {
          var future = m.onEnd.toFuture(a);
          m.play(true);
          return future;
        }

        /// <summary>
        /// Guided tutorial. It reveals the car through a shrinking hole in a tint, then has the
        /// player unlock a locked part in one tab, and in a second tab if another tab has a locked
        /// part. Completes with true once the steps finish, or with false straight away when no tab
        /// has a locked part.
        /// </summary>
        private Future<bool> runTutorial(
          ImmutableArray<TabData>
            availableTabs
        ) {
          var itemToUnlockFirst = findTutorialItem(availableTabs);
          if (itemToUnlockFirst.isNone) {
            if (Log.d.isDebug()) Log.d.debug($"Could not find locked part, {nameof(itemToUnlockFirst)} is none.");
            return Future.successful(false);
          }

          var (firstTutorialItem, firstUnlockedItems, firstTab) = itemToUnlockFirst.get;
          // Equality on TabData lets Remove drop the first tab, so the second step uses a
          // different tab.
          var itemToUnlockSecond = findTutorialItem(availableTabs.Remove(firstTab));
          coinsAndBackPressEnabled.value = false;

          var tutDt = new DisposableTracker();
          var tutorialHand = binding._tutorialHandPrefab.prefab.clone(null, null, binding.transform);
          tutorialHand.gameObject.SetActive(false);
          dt.track(new Subscription(() => Destroy(tutorialHand.gameObject)));

          var carHole = binding._tutorialHole1;
          var hole = binding._tutorialHole2;
          // Both holes start centred on the car.
          hole.position = carHole.position = binding.carDisplayParent.position;

          binding.mainPanel.gameObject.SetActive(false);
          hole.gameObject.SetActive(false);
          binding.tint.gameObject.SetActive(true);
          var buttons = ImmutableArray.ToImmutableArray(
            new[] { binding.resetButton.transform, binding.randomizeButton.transform }
              .Where(a => a.gameObject.activeSelf)
          );

          // All tabs and bottom buttons start at zero scale. Each step grows only its own tab.
          var firstTabBtn = firstTab.boundButton;
          foreach (var tabData in availableTabs) {
            tabData.boundButton.transform.localScale = Vector3.zero;
            tabData.boundButton.setEnabled(false);
          }

          foreach (var button in buttons) button.transform.localScale = Vector3.zero;
          binding.bottomButtonsParent.localScale = Vector3.zero;

          // Holds the current step's list layout. Each step disposes the previous one before
          // building its own.
          var itemDt = new DisposableTracker();
          tutDt.track(itemDt);

          // The tint's original alpha is restored after the closing fade.
          var tintAlpha = binding.tint.color.a;
          binding.tint.color = binding.tint.color.withAlpha(0.75f);

          TweenTimelineElement showHand(Vector3 position) {
            tutorialHand.position = position;
            return Tweener.tweenScaleFrom(tutorialHand, Vector3.zero, Eases.elasticOut, 0.5f);
          }

          // Hides the hand, moves the hole to the target over 0.5 seconds, then shows the hand
          // there with an elastic scale-in.
          Future<Unit> moveHand(Vector3 position) {
            tutorialHand.gameObject.SetActive(false);
            hole.gameObject.SetActive(true);
            return TweenTimeline.Builder.create()
              .append(Tweener.tweenPosition(hole, position, Eases.quadInOut, 0.5f))
              .append(new TweenCallback(_ => tutorialHand.gameObject.SetActive(true)))
              .append(showHand(position))
              .build()
              .managed()
              .mapVal(m => playToFuture(m, F.unit));
          }

          // Tutorial items are fresh copies destroyed on dispose, not pooled items.
          IDisposable<CarPartListItemSelect.Init> createTutorialItem() =>
            Smooth.Dispose.Disposable.unpooled(
              new CarPartListItemSelect.Init(
                binding.tutorialFreeItemPrefab.clone(), backing.carMaterialFactory
              ),
              init => Destroy(init.backing.gameObject)
            );

          // A single step. It shows the tab, points at it, and waits for a click on it. It then
          // builds a small panel made of a separator, the already usable parts and the locked
          // part, points at the locked part, and waits for that part to be set.
          Future<Unit> runTutorialStep(
            AnimatedToggleBinding tabBtn, CarPartData tutorialItem, IEnumerable<CarPartData> unlockedItems
          ) {
            // Counts clicks on the tutorial item. The first click highlights the item; from the
            // second click on, the item is set and unlocked permanently.
            var clickedRx = RxRef.a(0u);
            var listItemState = clickedRx.map(times =>
              new CarPartListItemBase.RefreshInit.ButtonStateData(times != 0, times > 1, times > 1)
            );
            listItemState.subscribe(dt, s => {
              if (s.isSet) tutorialItem.setPart();
              if (s.isUnlocked) tutorialItem.part.unlockPermanentlyFor(car);
            });
            // Usable parts are shown as unlocked and unset, and clicking them does nothing.
            var unlockedItemData = unlockedItems.Select(partData =>
              new CarPartItem(
                partData.part,
                RxVal.cached(new CarPartListItemBase.RefreshInit.ButtonStateData(false, false, true)),
                RxVal.cached(false), 0, createTutorialItem,
                (buttonAction, transform) => { }, placedPartItemContainers.Enqueue
              )
            );
            var itemData = new CarPartItem(
              tutorialItem.part, listItemState, RxVal.cached(false), 0, createTutorialItem,
              (buttonAction, transform) => {
                clickedRx.value++;
                centerScrollRectToItem(
                  binding.partsLayout.scrollRect, binding.partsLayout.maskRect, transform
                );
              }, placedPartItemContainers.Enqueue
            );
            tabBtn.gameObject.SetActive(true);

            return Tweener.tweenScale(
                tabBtn.transform, Vector3.zero, Vector3.one, Eases.bounceOut, 0.2f
              ).managed().mapVal(m => playToFuture(m, F.unit))
              .flatMap(_ => moveHand(tabBtn.transform.position))
              .flatMap(_ => tabBtn.uiClick.toFuture())
              .flatMap(_ => {
                // Only the step's tab stays enabled, so the player cannot wander to other tabs.
                foreach (var t in availableTabs) t.boundButton.setEnabled(false);
                tabBtn.setEnabled(true);

                binding.mainPanel.gameObject.SetActive(true);
                tutorialHand.gameObject.SetActive(false);

                itemDt.Dispose();

                var layout = new DynamicVerticalLayout.Init(
                  binding.partsLayout, new DynamicVerticalLayout.IElementData[] {
                    new SeparatorItem(
                      backing.separatorPool, tutorialItem.part.binding.type.partTitle
                    )
                  }.Concat(unlockedItemData)
                   .Concat(itemData),
                  false
                );
                itemDt.track(layout);

                return backing.mainPanelPopAnimation
                  .managed().mapVal(m => playToFuture(m, layout));
              }).flatMap(layout => {
                // enable layout
                binding.partsLayout.gameObject.SetActive(true);

                // Completes when the item reports set, which takes the second click on it. If the
                // layout has no view for the item, the step logs and completes at once.
                foreach (var first in layout.get(itemData).flatten()) {
                  // move hand -> wait for item to get selected
                  return ObservableOps.flatMap(
                    moveHand(first.rectTransform.position),
                    _ => listItemState.filter(state => state.isSet)
                  ).toFuture(F.unit);
                }
                Log.d.error("Could not find tutorial item.");
                return Future.successful(F.unit);
              });
          }

          // The car hole shrinks from 20 times its size down to normal over 2 seconds, then the
          // steps run in order. A missing second item skips the second step.
          var tutorialCompleted = Tweener.tweenScale(carHole, Vector3.one * 20, Vector3.one, Eases.cubicOut, 2)
            .managed().mapVal(m => playToFuture(m, F.unit))
            .flatMap(_ => runTutorialStep(firstTabBtn, firstTutorialItem, firstUnlockedItems))
            .flatMap(_ => itemToUnlockSecond.map(second => {
              var (item, unlockedItems, tab) = second;
              return runTutorialStep(tab.boundButton, item, unlockedItems);
            }).getOrElse(Future.successful(F.unit)))
            .map(_ => true);

          // Fades the tint out over 2 seconds and then restores its alpha and hides the holes. The
          // hand is left on the play button, and back and coins are enabled again. At the same
          // time the panel and buttons play their normal entrance.
          tutorialCompleted.onComplete(_ => {
            tutorialHand.gameObject.SetActive(false);

            dt.track(Tweener.tweenColorAlpha(
                binding.tint, binding.tint.color.a, 0, Eases.linear, 2
              ).managed().mapVal(m => playToFuture(m, F.unit))
              .onCompleteCancellable(__ => {
                binding.tint.color = binding.tint.color.withAlpha(tintAlpha);

                binding.tint.gameObject.SetActive(false);
                hole.gameObject.SetActive(false);
                carHole.gameObject.SetActive(false);
                tutorialHand.gameObject.SetActive(true);
                showHand(binding.playButton.transform.position);

                coinsAndBackPressEnabled.value = true;
              }));

            // fade everything out -> back in with proper order
            binding.mainPanel.gameObject.SetActive(false);
            buttonsAndPanelAnim(
              buttons, availableTabs.Select(a => a.boundButton).ToImmutableArray()
            ).managed().play(true);

            tutDt.Dispose();
          });
          dt.track(tutDt);
          return tutorialCompleted;
        }

        /// <summary>
        /// All run in parallel over 2 seconds: the screen slides in from 800 units to the left and
        /// shrinks from double size, the tint fades from opaque to clear, and the garage plays its
        /// own intro.
        /// </summary>
        private ITweenTimeline createGarageIntroAnim(CarCustomizationGarageBinding garageBg) {
          var ease = Eases.quadOut;
          var trans = binding.transform;
          binding.tint.gameObject.SetActive(true);

          var tl = TweenTimeline.parallelEnumerable(new TweenTimelineElement[] {
            Tweener.tweenLocalPositionFrom(
              trans, trans.localPosition + Vector3.left * 800, ease, 2
            ), Tweener.tweenScaleFrom(trans, Vector3.one * 2, ease, 2),
            Tweener.tweenColorAlpha(binding.tint, 1, 0, ease, 2),
            garageBg.createIntroAnimation(ease, 2)
          }).build();
          return tl;
        }

        /// <summary>
        /// Staggered entrance. Tab buttons grow one every 0.1 seconds, the panel slides in at 0.2
        /// seconds, and from 0.6 seconds the bottom buttons grow one every 0.1 seconds followed by
        /// their parent. For example, with 5 tabs and 2 buttons the last tab starts at 0.4 seconds,
        /// the buttons at 0.6 and 0.7 seconds, and the parent at 0.8 seconds, ending at 1.2
        /// seconds.
        /// </summary>
        private ITweenTimeline buttonsAndPanelAnim(
          ImmutableArray<Transform> buttons,
          ImmutableArray<AnimatedToggleBinding> tabButtons
        ) {
          // Scales are zeroed up front so nothing flashes at full size before its tween starts.
          foreach (var carPartTabButton in tabButtons)
            carPartTabButton.transform.localScale = Vector3.zero;
          foreach (var button in buttons)
            button.transform.localScale = Vector3.zero;

          return TweenTimeline.Builder.create()
            .tap(b => {
              for (var i = 0; i < tabButtons.Length; i++)
                b.insert(
                  i * 0.1f, Tweener.tweenScale(
                    tabButtons[i].transform, Vector3.zero, Vector3.one,
                    Eases.bounceOut, 0.2f
                  )
                );
            }).insert(
              0.2f, TweenTimeline.parallel(
                    new TweenCallback(_ => binding.mainPanel.gameObject.SetActive(true)),
                    backing.mainPanelPopAnimation
                  )
                  .build()
            )
            .insert(0.6f, TweenTimeline.Builder.create().tap(b => {
              for (var i = 0; i < buttons.Length; i++)
                b.insert(
                  i * 0.1f,
                  Tweener.tweenScale(
                    buttons[i], Vector3.zero, Vector3.one,
                    Eases.bounceOut, 0.2f
                  )
                );
              b.insert(
                buttons.Length * 0.1f,
                Tweener.tweenScale(
                  binding.bottomButtonsParent, Vector3.zero, Vector3.one,
                  Eases.bounceOut, 0.4f
                )
              );
            }).build())
            .build();
        }

        /// <summary>
        /// Opening animation used when there is no tutorial. The garage intro plays only for the
        /// first session. After the entrance, back and coins are enabled, the tint is hidden, and
        /// the title appears and fades in its gradient over 2 seconds.
        /// </summary>
        private void runAnimations() {
          var panel = binding.mainPanel;

          coinsAndBackPressEnabled.value = false;

          binding.carTitle.gameObject.SetActive(false);
          panel.gameObject.SetActive(false);
          // Only tabs left active by RadioGroup are animated, in the order they appear on screen.
          var tabButtons = ImmutableArray.ToImmutableArray(
            new[] {
                binding.wheelsButton, binding.accessoriesButton,
                binding.characterButton, binding.visualEffectsButton, binding.bodyButton
              }
              .Where(a => a.gameObject.activeSelf)
          );
          var buttons =
            ImmutableArray.ToImmutableArray(
              new[] { binding.resetButton.transform, binding.randomizeButton.transform }.Where(
                a => a.gameObject.activeSelf
              )
            );
          binding.bottomButtonsParent.localScale = Vector3.zero;
          var panelTl = TweenTimeline.Builder.create();

          if (refreshCount <= 1)
            garageBg.each(bg => {
              binding.tint.gameObject.SetActive(true);
              panelTl.append(createGarageIntroAnim(bg));
            });

          panelTl
            .append(buttonsAndPanelAnim(buttons, tabButtons))
            .append(TweenTimeline.parallel(
              new TweenCallback(_ => {
                coinsAndBackPressEnabled.value = true;
                binding.tint.gameObject.SetActive(false);
                binding.carTitle.gameObject.SetActive(true);
              }),
              Tweener.tweenFloat(0, 1, Eases.linear, 2, f =>
                binding.carTitleGradient.setAlpha(f)
              )
            ).build())
            .build().managed().play(true);
        }

        /// <summary>
        /// Tweens the scroll rect over 0.2 seconds so the item sits near the viewport centre. yPos
        /// is the content height minus the item's absolute local y; for example, a height of 1000
        /// and a y of -300 give 700. The remap stretches the range that lies at least half a
        /// viewport away from each end onto the full height, and the result is clamped to 0 to 1.
        /// </summary>
        private static void centerScrollRectToItem(
          ScrollRect scrollRect, RectTransform maskTransform, RectTransform itemTransform
        ) {
          var contTrans = scrollRect.content;
          var height = contTrans.rect.height;
          var viewportHalf = maskTransform.rect.height / 2;
          var startingNormalizedPos = scrollRect.normalizedPosition;
          var yPos = height - Math.Abs(itemTransform.localPosition.y);
          var goalPos = MathUtils.remap(yPos, viewportHalf, height - viewportHalf, 0, height);
          var newNormalizedPos = goalPos / height;
          Tweener.a(
            TweenOps.tween(
              TweenOps.float_, startingNormalizedPos.y, newNormalizedPos, false, Eases.quadInOut, 0.2f
            ),
            scrollRect,
            (tf, s, _) => s.normalizedPosition =
              startingNormalizedPos.withY(Mathf.Clamp01(tf))
          ).managed().play(true);
        }

        /// <summary>
        /// A tab gets a TabInit only if at least one of its groups is shown.
        /// </summary>
        private static Option<TabInit> createTabInit(
          TabData tabData,
          Action initTab
        ) =>
          tabData.groups.Any(a => a.shouldBeShownInUI)
          ? F.some(new TabInit(initTab, tabData.boundButton))
          : Option<TabInit>.None;

        /// <summary>
        /// Builds the scrolling panel for one tab. Each shown group gets a separator, a remove item
        /// when its type is removable and has remove operations, and then one item for each part. A
        /// padding row one item high is added at the end.
        /// </summary>
        private DynamicVerticalLayout.Init initPanel(
          TabData tabData
        ) {
          // Deferred a frame so the new content exists before the scroll resets; 1 is the top of a
          // Unity ScrollRect.
          ASync.NextFrame(() => binding.partsLayout.scrollRect.verticalNormalizedPosition = 1);
          var panel = new DynamicVerticalLayout.Init(
            binding.partsLayout,
            tabData.groups.Where(a => a.shouldBeShownInUI).SelectMany(
              group => {
                var separator = new SeparatorItem(
                  backing.separatorPool, group.type.partTitle
                );
                var removableItem =
                  group.removablePartFns.flatMap(fns => {
                    return group.type.removable.opt(() => {
                      // Highlighted when this type's remove item was the last one clicked. Shown
                      // as set when nothing occupies the slot.
                      var buttonState =
                        reevaluateLayout
                          .map(_ =>
                            new CarPartListItemBase.RefreshInit.ButtonStateData(
                              currentlySelectedPart.exists(c =>
                                c.rightValue.exists(t => t == group.type)
                              ),
                              !fns.isSetFn(group.type),
                              true
                            )
                          ).toRxVal(CarPartListItemBase.RefreshInit.ButtonStateData.a);

                      return new CarPartItemEmpty(
                        backing.removePartItemPool,
                        buttonState,
                        () => {
                          currentlySelectedPart = F.some(new Either<CarPartModel, CarPartType>(group.type));
                          fns.removeFn(group.type);
                          reevaluateLayout.push(F.unit);
                        }
                      ).upcast<CarPartItemEmpty, DynamicVerticalLayout.IElementData>();
                    });
                  });
                return new DynamicVerticalLayout.IElementData[] {
                  separator
                }.Concat(removableItem).Concat(
                  group.dataGroup.Select(
                    partData => {
                      var part = partData.part;

                      // Recomputed on each reevaluateLayout push: whether the part is on the car,
                      // and whether it is the highlighted part.
                      var isSetAndSelected = reevaluateLayout.map(_ =>
                        F.t(
                          selectedCarParts.value.all.Contains(part),
                          currentlySelectedPart.valueOut(out var selection)
                            && selection.leftValueOut(out var model) && part == model
                        )
                      ).toRxVal(F.t(false, false));

                      var buttonState = partData.usable.zip(isSetAndSelected).map(tpl => {
                        var (isUnlocked, (isSet, isSelected)) = tpl;
                        return new CarPartListItemBase.RefreshInit.ButtonStateData(isSelected, isSet, isUnlocked);
                      });

                      var uniqueId = part.prefKey;

                      // The price is truncated to an int. The same value is shown on the item and
                      // sent with a coin unlock request.
                      var price = (int) part.getCoinPrice(backing.cfg.baseCoinPrice);

                      void click(
                        CarPartListItemSelect.ButtonAction buttonAction,
                        RectTransform transform
                      ) {
                        centerScrollRectToItem(
                          binding.partsLayout.scrollRect, binding.partsLayout.maskRect, transform
                        );

                        // The highlight moves to the clicked part whatever the action turns out to
                        // be.
                        currentlySelectedPart = F.some(new Either<CarPartModel, CarPartType>(part));
                        switch (buttonAction) {
                          case CarPartListItemSelect.ButtonAction.Select:
                            // Clicking a part that is already set does nothing. A locked part only
                            // plays the locked sound.
                            if (!buttonState.value.isSet) {
                              if (partData.usable.value) partData.setPart();
                              else backing.backing.carPartListItemSounds.getSoundForLockedCarPart(group.type).play(1);
                            }

                            break;
                          case CarPartListItemSelect.ButtonAction.BuyWithCoins:
                            void unlock() {
                              part.unlockPermanentlyFor(car);
                              PlayerPrefs.Save();
                              partData.setPart();
                            }

                            // Only a request is sent; the subscriber decides whether to charge
                            // coins and call unlock. unlock persists the change with
                            // PlayerPrefs.Save and then puts the part on the car.
                            backing._unlockPartWithCoins.push(
                              new UnlockPartData(uniqueId, price, unlock)
                            );
                            break;
                          case CarPartListItemSelect.ButtonAction.BuyWithAd:
                            // Nothing happens when no rewarded ad can be shown. The part unlocks
                            // only if the video reports that it was watched.
                            if (backing.ads.showRewarded(backing.analyticsScreenName()).valueOut(out var adResult)) {
                              void onWatched(bool accepted) {
                                if (accepted) {
                                  part.unlockPermanentlyFor(car);
                                  PlayerPrefs.Save();
                                  partData.setPart();
                                }
                              }

                              adResult.videoWatched.onComplete(onWatched);
                            }

                            break;
                        }

                        // Refreshes the highlights right away. Unlocks that happen later change
                        // the selection through setPart.
                        reevaluateLayout.push(F.unit);
                      }

                      return new CarPartItem(
                        part, buttonState, adAvailable, price,
                        () => backing.partLayoutItemPool.BorrowDisposable(), click, p =>
                          placedPartItemContainers.Enqueue(p)
                      );
                    }
                  )
                );
              }
            ).Concat(new DynamicVerticalLayout.EmptyElement(PART_LAYOUT_ITEM_HEIGHT, new Percentage(100))).ToArray(),
            false
          );
          // Gives every item its initial state, because the reactive states only compute on a
          // push.
          reevaluateLayout.push(F.unit);

          return panel;
        }

        public void Dispose() {
          dt.Dispose();
        }

        /// <summary>
        /// Always consumes the back key; it only ends the session while back is enabled.
        /// </summary>
        public override bool handleBack() {
          if (coinsAndBackPressEnabled.value) backPressed.push(F.unit);
          return true;
        }

        /// <summary>
        /// List element for a group header, borrowed from the separator pool. SetParent with false
        /// keeps the local layout values.
        /// </summary>
        private class SeparatorItem : DynamicVerticalLayout.IElementWithViewData {
          private readonly GameObjectPool<VerticalLayoutSeparator> pool;
          public float height => 100;
          public Percentage width => new Percentage(1);
          public Option<DynamicVerticalLayout.IElementWithViewData> asElementWithView =>
            F.some<DynamicVerticalLayout.IElementWithViewData>(this);
          private readonly string title;

          public SeparatorItem(GameObjectPool<VerticalLayoutSeparator> pool, string title) {
            this.pool = pool;
            this.title = title;
          }

          public DynamicVerticalLayout.IElementView createItem(Transform parent) {
            var backing = pool.BorrowDisposable();
            backing.value.transform.SetParent(parent, false);
            return new VerticalLayoutSeparator.Init(backing, title);
          }
        }

        /// <summary>
        /// List element for the remove button of a removable type. Its scale is reset because
        /// pooled objects may keep an earlier scale.
        /// </summary>
        private class CarPartItemEmpty : DynamicVerticalLayout.IElementWithViewData {
          private readonly GameObjectPool<CarPartListItemRemove> pool;
          private readonly IRxVal<CarPartListItemBase.RefreshInit.ButtonStateData> buttonState;
          private readonly Action onClick;
          public float height => PART_LAYOUT_ITEM_HEIGHT;
          public Percentage width => PART_LAYOUT_ITEM_WIDTH;
          public Option<DynamicVerticalLayout.IElementWithViewData> asElementWithView =>
            F.some<DynamicVerticalLayout.IElementWithViewData>(this);

          public CarPartItemEmpty(
            GameObjectPool<CarPartListItemRemove> pool,
            IRxVal<CarPartListItemBase.RefreshInit.ButtonStateData> buttonState,
            Action onClick
          ) {
            this.pool = pool;
            this.onClick = onClick;
            this.buttonState = buttonState;
          }

          public DynamicVerticalLayout.IElementView createItem(Transform parent) {
            var backing = pool.BorrowDisposable();
            backing.value.transform.SetParent(parent, false);
            backing.value.transform.localScale = Vector3.one;
            return new CarPartListItemRemove.RefreshInit(backing, buttonState, onClick);
          }
        }

        /// <summary>
        /// List element for one part. getInitFn either borrows from the pool or creates a tutorial
        /// copy. Every created view is handed to onItemPlaced so that its setup runs under the
        /// per-frame budget.
        /// </summary>
        private class CarPartItem : DynamicVerticalLayout.IElementWithViewData {
          private readonly CarPartModel data;
          private readonly IRxVal<CarPartListItemBase.RefreshInit.ButtonStateData> buttonState;
          private readonly IRxVal<bool> adAvailable;
          private readonly Func<IDisposable<CarPartListItemSelect.Init>> getInitFn;
          private readonly Act<CarPartListItemSelect.ButtonAction, RectTransform> onClick;
          private readonly Action<CarPartListItemSelect.Init.RefreshInit> onItemPlaced;
          private readonly int price;
          public float height => PART_LAYOUT_ITEM_HEIGHT;
          public Percentage width => PART_LAYOUT_ITEM_WIDTH;
          public Option<DynamicVerticalLayout.IElementWithViewData> asElementWithView =>
            F.some<DynamicVerticalLayout.IElementWithViewData>(this);

          public CarPartItem(
            CarPartModel data, IRxVal<CarPartListItemBase.RefreshInit.ButtonStateData> buttonState,
            IRxVal<bool> adAvailable,
            int price, Func<IDisposable<CarPartListItemSelect.Init>> getInitFn,
            Act<CarPartListItemSelect.ButtonAction, RectTransform> onClick,
            Action<CarPartListItemSelect.Init.RefreshInit> onItemPlaced
          ) {
            this.data = data;
            this.onClick = onClick;
            this.buttonState = buttonState;
            this.adAvailable = adAvailable;
            this.price = price;
            this.getInitFn = getInitFn;
            this.onItemPlaced = onItemPlaced;
          }

          public DynamicVerticalLayout.IElementView createItem(Transform parent) {
            var init = getInitFn();
            init.value.backing.transform.SetParent(parent, false);
            init.value.backing.transform.localScale = Vector3.one;
            // A UI-specific sprite override takes precedence over the part's regular sprite
            // loader.
            var refInit = new CarPartListItemSelect.Init.RefreshInit(
              init,
              data.binding.uiOverride.fold(
                () => data.binding.partLoader.map(
                    a => a.upcast<CarPartSprites, CarPartSpritesBase>(null)
                  ), data1 =>
                    data1.loader.map(
                      a => a.upcast<CarPartSpritesUIOverride, CarPartSpritesBase>(null)
                    )
                ), data.colorOpt, buttonState, adAvailable, price, onClick
            );
            onItemPlaced(refInit);
            return refInit;
          }
        }

        /// <summary>
        /// Remove and is-set operations for removable accessory groups. Equality compares the
        /// delegates.
        /// </summary>
        private struct PartGroupFns : IEquatable<PartGroupFns> {
          public readonly RemovePartFn removeFn;
          public readonly AnySetFn isSetFn;

          public PartGroupFns(RemovePartFn removeFn, AnySetFn isSetFn) {
            this.removeFn = removeFn;
            this.isSetFn = isSetFn;
          }

          public override string ToString() => $"PartGroupFns({nameof(removeFn)}: {removeFn}, {nameof(isSetFn)}: {isSetFn})";

          public override int GetHashCode() {
            unchecked {
              int hashCode = 0;
              hashCode = (hashCode * 397) ^ (removeFn != null ? removeFn.GetHashCode() : 0);
              hashCode = (hashCode * 397) ^ (isSetFn != null ? isSetFn.GetHashCode() : 0);
              return hashCode;
            }
          }

          public bool Equals(PartGroupFns other) =>
            Equals(removeFn, other.removeFn) && Equals(isSetFn, other.isSetFn);

          public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            return obj is PartGroupFns && Equals((PartGroupFns) obj);
          }

          public static bool operator ==(PartGroupFns left, PartGroupFns right) => left.Equals(right);
          public static bool operator !=(PartGroupFns left, PartGroupFns right) => !left.Equals(right);
        }

        /// <summary>
        /// One tab's groups and its button. Value equality is what lets ImmutableArray.Remove find
        /// a tab in runTutorial.
        /// </summary>
        private class TabData : IEquatable<TabData> {
          public readonly ImmutableList<CarPartLayoutDataGroup> groups;
          public readonly AnimatedToggleBinding boundButton;

          public TabData(
            ImmutableList<CarPartLayoutDataGroup> groups, AnimatedToggleBinding boundButton
          ) {
            this.groups = groups;
            this.boundButton = boundButton;
          }

          public override string ToString() =>
            $"TabData({nameof(groups)}: {groups}, {nameof(boundButton)}: {boundButton})";

          public override int GetHashCode() {
            unchecked {
              int hashCode = 0;
              hashCode = (hashCode * 397) ^ (groups != null ? groups.GetHashCode() : 0);
              hashCode = (hashCode * 397) ^ (boundButton != null ? boundButton.GetHashCode() : 0);
              return hashCode;
            }
          }

          public bool Equals(TabData other) =>
            Equals(groups, other.groups) && Equals(boundButton, other.boundButton);

          public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is TabData && Equals((TabData) obj);
          }

          public static bool operator ==(TabData left, TabData right) => Equals(left, right);
          public static bool operator !=(TabData left, TabData right) => !Equals(left, right);
        }

        private class CarPartLayoutDataGroup : IEquatable<CarPartLayoutDataGroup> {
          public readonly CarPartType type;
          public readonly ImmutableList<CarPartData> dataGroup;
          public readonly Option<PartGroupFns> removablePartFns;
          /// <summary>
          /// A non-removable type with a single part offers nothing to choose, so it is hidden.
          /// </summary>
          public bool shouldBeShownInUI => type.removable || dataGroup.Count > 1;

          public CarPartLayoutDataGroup(
            CarPartType type, ImmutableList<CarPartData> dataGroup,
            Option<PartGroupFns> removablePartFns
          ) {
            this.type = type;
            this.dataGroup = dataGroup;
            this.removablePartFns = removablePartFns;
          }

          public override string ToString() =>
            $"CarPartLayoutDataGroup({nameof(type)}: {type}, {nameof(dataGroup)}: {dataGroup}, {nameof(removablePartFns)}: {removablePartFns})";

          public override int GetHashCode() {
            unchecked {
              int hashCode = 0;
              hashCode = (hashCode * 397) ^ (type != null ? type.GetHashCode() : 0);
              hashCode = (hashCode * 397) ^ (dataGroup != null ? dataGroup.GetHashCode() : 0);
              hashCode = (hashCode * 397) ^ removablePartFns.GetHashCode();
              return hashCode;
            }
          }

          public bool Equals(CarPartLayoutDataGroup other) =>
            Equals(type, other.type) && Equals(dataGroup, other.dataGroup) &&
            removablePartFns.Equals(other.removablePartFns);

          public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is CarPartLayoutDataGroup && Equals((CarPartLayoutDataGroup) obj);
          }

          public static bool operator ==(CarPartLayoutDataGroup left, CarPartLayoutDataGroup right) =>
            Equals(left, right);

          public static bool operator !=(CarPartLayoutDataGroup left, CarPartLayoutDataGroup right) =>
            !Equals(left, right);
        }

        private class CarPartData : IEquatable<CarPartData> {
          public readonly CarPartModel part;
          public readonly IRxVal<bool> usable;
          public readonly SetPartFn setPart;

          public CarPartData(CarPartModel part, IRxVal<bool> usable, SetPartFn setPart) {
            this.part = part;
            this.usable = usable;
            this.setPart = setPart;
          }

          public override string ToString() =>
            $"CarPartData({nameof(part)}: {part}, {nameof(usable)}: {usable}, {nameof(setPart)}: {setPart})";

          public override int GetHashCode() {
            unchecked {
              int hashCode = 0;
              hashCode = (hashCode * 397) ^ (part != null ? part.GetHashCode() : 0);
              hashCode = (hashCode * 397) ^ (usable != null ? usable.GetHashCode() : 0);
              hashCode = (hashCode * 397) ^ (setPart != null ? setPart.GetHashCode() : 0);
              return hashCode;
            }
          }

          public bool Equals(CarPartData other) =>
            Equals(part, other.part) && Equals(usable, other.usable) && Equals(setPart, other.setPart);

          public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is CarPartData && Equals((CarPartData) obj);
          }

          public static bool operator ==(CarPartData left, CarPartData right) => Equals(left, right);
          public static bool operator !=(CarPartData left, CarPartData right) => !Equals(left, right);
        }

        private delegate bool AnySetFn(CarPartType type);

        private delegate void RemovePartFn(CarPartType type);

        private delegate void SetPartFn();

        /// <summary>
        /// One tab entry in RadioGroup. Its equality decides both whether a click repeats the
        /// current tab and which button stays enabled.
        /// </summary>
        private class TabInit : IEquatable<TabInit> {
          public readonly Action onSelect;
          public readonly AnimatedToggleBinding button;

          public TabInit(Action onSelect, AnimatedToggleBinding button) {
            this.onSelect = onSelect;
            this.button = button;
          }

          public override string ToString() =>
            $"TabInit({nameof(onSelect)}: {onSelect}, {nameof(button)}: {button})";

          public override int GetHashCode() {
            unchecked {
              int hashCode = 0;
              hashCode = (hashCode * 397) ^ (onSelect != null ? onSelect.GetHashCode() : 0);
              hashCode = (hashCode * 397) ^ (button != null ? button.GetHashCode() : 0);
              return hashCode;
            }
          }

          public bool Equals(TabInit other) => Equals(onSelect, other.onSelect) && Equals(button, other.button);

          public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is TabInit && Equals((TabInit) obj);
          }

          public static bool operator ==(TabInit left, TabInit right) => Equals(left, right);
          public static bool operator !=(TabInit left, TabInit right) => !Equals(left, right);
        }
      }
    }

    /// <summary>
    /// Coin purchase request sent to unlockPartWithCoins: the part's pref key, its price and the
    /// action that unlocks it and puts it on the car.
    /// </summary>
    public struct UnlockPartData : IEquatable<UnlockPartData> {
      public readonly string uniqueId;
      public readonly int price;
      public readonly Action unlock;

      public UnlockPartData(string uniqueId, int price, Action unlock) {
        this.uniqueId = uniqueId;
        this.price = price;
        this.unlock = unlock;
      }

      public override string ToString() =>
        $"UnlockPartData({nameof(uniqueId)}: {uniqueId}, {nameof(price)}: {price}, {nameof(unlock)}: {unlock})";

      public override int GetHashCode() {
        unchecked {
          int hashCode = 0;
          hashCode = (hashCode * 397) ^ (uniqueId != null ? uniqueId.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ price;
          hashCode = (hashCode * 397) ^ (unlock != null ? unlock.GetHashCode() : 0);
          return hashCode;
        }
      }

      public bool Equals(UnlockPartData other) =>
        string.Equals(uniqueId, other.uniqueId) && price == other.price && Equals(unlock, other.unlock);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is UnlockPartData && Equals((UnlockPartData) obj);
      }

      public static bool operator ==(UnlockPartData left, UnlockPartData right) => left.Equals(right);
      public static bool operator !=(UnlockPartData left, UnlockPartData right) => !left.Equals(right);
    }

    /// <summary>
    /// Result of a customization session: the selected parts, and whether the player chose play.
    /// </summary>
    public struct CustomizationResult : IEquatable<CustomizationResult> {
      public readonly PartModelsForSingleCar parts;
      public readonly bool goToPlay;

      public CustomizationResult(PartModelsForSingleCar parts, bool goToPlay) {
        this.parts = parts;
        this.goToPlay = goToPlay;
      }

      public override string ToString() => $"CustomizationResult({nameof(parts)}: {parts}, {nameof(goToPlay)}: {goToPlay})";

      public override int GetHashCode() {
        unchecked {
          return (parts.GetHashCode() * 397) ^ goToPlay.GetHashCode();
        }
      }

      public bool Equals(CustomizationResult other) => parts.Equals(other.parts) && goToPlay.Equals(other.goToPlay);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CustomizationResult && Equals((CustomizationResult) obj);
      }

      public static bool operator ==(CustomizationResult left, CustomizationResult right) => left.Equals(right);
      public static bool operator !=(CustomizationResult left, CustomizationResult right) => !left.Equals(right);
    }
  }
}

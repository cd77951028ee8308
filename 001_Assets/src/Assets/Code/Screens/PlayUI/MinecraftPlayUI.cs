/*
 * Drives the in-level play screen of a block-building game: serialized references on
 * MinecraftPlayUI feed a nested Init, whose LoadingFinishedInit wires the block grid, inventory,
 * upgrades, tutorials, day cycle, pause panel and save slots together once a level has loaded. One
 * reactive interaction mode (Placing, Mining or Laser) decides what a touch on the placement zone
 * does. Touches become grid points and are routed through interactedAt, while a per-frame
 * subscription advances damage on the current MiningInteraction. Each subscription and sub-init is
 * registered with one DisposableTracker, so disposing LoadingFinishedInit tears the wiring down.
 * Inventory and level state are written to player preferences on level end, home, map, restart and
 * app pause.
 */
using AdvancedInspector;
using Assets.Code.Cars;
using static Assets.Code.Init.ScreensInitPart;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.PlayUI.minecraft;
using Assets.Code.Utils;
using Assets.modules.code_events.Events;
using Assets.modules.screen_controller;
using Code.Blocks;
using MinecraftUpgradables = Code.Blocks.MinecraftUpgradables;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.sorting_layer;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.TLPLib.Functional.F;

namespace Assets.Code.Screens.PlayUI {
  public sealed partial class MinecraftPlayUI : StandardPlayUIBase  {
    // Note: Used for serialization. Please leave nested inside the class.
    [System.Serializable]
    public class MinecraftPausePanelBindingPrefab : TagPrefab<MinecraftPausePanelBinding> {}

    /// <summary>
    /// Touch surface over the play area; its press position and its per-frame hold positions become
    /// grid points for placing and mining.
    /// </summary>
    [SerializeField, NotNull] private UIHoldForwarder blockPlacementZone;
    /// <summary>
    /// Cooldown compared in interactedAt against the time since lastTimeBlockWasPlaced; a Mining
    /// touch inside this window is ignored, so a quick tap after a placement does not start mining.
    /// </summary>
    [SerializeField] private Duration afterPlacingDisableMiningFor = 0.3f.seconds();
    /// <summary>
    /// After the touch is released, an active mining interaction survives until this much time has
    /// passed since the last click, so short repeated taps keep mining one block.
    /// </summary>
    [SerializeField] private Duration miningTappingTimeout = 0.2f.seconds();
    [SerializeField, NotNull] private BlockActionIndicator miningGridIndicatorPrefab;
    [SerializeField, NotNull] private MinecraftPausePanelBindingPrefab _minecraftPausePanel;
    public MinecraftPausePanelBindingPrefab minecraftPausePanel => _minecraftPausePanel;
    [SerializeField, NotNull] private BlockGridManagerParameters _blockGridManagerParameters;
    [SerializeField, NotNull] private BlockInventory inventory;
    [SerializeField, NotNull] private ToggleBinding miningToggleButton;
    [SerializeField, NotNull] private AllBlockTypes allBlockTypes;
    [SerializeField, NotNull] private AllCreatures allCreatures;
    [SerializeField, NotNull] private GameObject laserModeProgressBarGO;
    /// <summary>
    /// Invoked when a Placing touch lands on a square the car overlaps, in place of placing a
    /// block.
    /// </summary>
    [SerializeField, CreateDerived, NotNull] CodeEvent[] onPlayerPlace = emptyArray<CodeEvent>();
    [SerializeField, NotNull] internal GameObject shopIcon;
    [SerializeField, NotNull] internal GameObject tint;
    [SerializeField, NotNull] internal GameObject pauseHand;
    [SerializeField, NotNull] internal GameObject inventoryHand;
    [SerializeField, NotNull] internal Image laserModeProgressBarFillImage;
    [SerializeField, NotNull] internal Transform laserModeLineVisual;
    [SerializeField, NotNull] internal SinusoidMove interactionModePointer;
    [SerializeField, NotNull] internal UIDownUpForwarder jumpButton;
    /// <summary>
    /// Sorting layer the pause panel tint normally uses; tutorialTintLayer is applied instead
    /// during active shop tutorial stages other than Started and Placing.
    /// </summary>
    [SerializeField, NotNull] internal SortingLayerReference defaultTintLayer;
    [SerializeField, NotNull] internal SortingLayerReference tutorialTintLayer;
    
    [SerializeField, NotNull] UpgradableBackpack backpack;
    [SerializeField, NotNull] UpgradableCarSpeed carSpeed;
    [SerializeField, NotNull] UpgradableCarJumpHeight carJumpHeight;
    [SerializeField, NotNull] UpgradablePickaxe pickaxe;
    [SerializeField, NotNull] UpgradableAxe axe;
    [SerializeField, NotNull] UpgradableShovel shovel;
    [SerializeField, NotNull] UpgradableWaterBucket waterBucket;
    [SerializeField, NotNull] UpgradableLavaBucket lavaBucket;
    [SerializeField, NotNull] UpgradableTnt tnt;
    [SerializeField, NotNull] UpgradableNuke nuke;
    [SerializeField, NotNull] UpgradableWaterBomb waterBomb;
    [SerializeField, NotNull] UpgradableLavaBomb lavaBomb;
    [SerializeField, NotNull] UpgradableGoldenDuck goldenDuck;
    [SerializeField, NotNull] UpgradableCreatureSpawner creatureSpawner;
    [SerializeField, NotNull] UpgradableRocket rocket;
    [SerializeField, NotNull] UpgradableDrill drill;
    [SerializeField, NotNull] UpgradableSponge sponge;
    [SerializeField, NotNull] UpgradableTurret turret;
    [SerializeField, NotNull] UpgradableLaser laser;

    // block types
    [SerializeField, NotNull] BlockType tntType;
    [SerializeField, NotNull] BlockType nukeType;
    [SerializeField, NotNull] BlockType waterBombType;
    [SerializeField, NotNull] BlockType lavaBombType;
    [SerializeField, NotNull] BlockType goldenDuckType;
    [SerializeField, NotNull] BlockType creatureSpawnerType;
    [SerializeField, NotNull] BlockType rocketType;
    [SerializeField, NotNull] BlockType drillType;
    [SerializeField, NotNull] BlockType spongeType;
    [SerializeField, NotNull] BlockType turretType;
    [SerializeField, NotNull] BlockType laserType;

    public sealed partial class Init : StandardPlayUIBase.Init {
      readonly IObservable<Unit> resetLevelClicked;
      readonly LazyVal<DialogFactory> dialogFactory;
      /// <summary>
      /// The MonoBehaviour whose serialized references the level wiring reads.
      /// </summary>
      readonly MinecraftPlayUI backing;
      readonly Camera mainCamera;
      /// <summary>
      /// handleBack reads this, so it must be assigned before back input is handled.
      /// </summary>
      LoadingFinishedInit loadingFinishedInit;

      /// <summary>
      /// Back is consumed while the shop tutorial is active; otherwise the base handling decides.
      /// </summary>
      public override bool handleBack() =>
        loadingFinishedInit.maybeShopTutorial.exists(_ => _.isActive()) || base.handleBack();

      public partial class LoadingFinishedInit : System.IDisposable {
        /// <summary>
        /// Lazy and static, so every LoadingFinishedInit shares one preference flag; once it is
        /// true, later loads destroy the shop tutorial objects and the shop icon stays visible.
        /// </summary>
        static readonly LazyVal<PrefVal<bool>> shopTutorialFinished =
          F.lazy(() => PrefVal.player.boolean("minecraft-shop-tutorial-complete"));
        
        readonly BlockGridManager blockGridManager;
        readonly BlockActionIndicator.Init miningIndicator;
        /// <summary>
        /// Starts in Mining; each change re-runs the subscription that toggles the laser visuals
        /// and the mining toggle button.
        /// </summary>
        readonly IRxRef<InteractionMode> currentInteractionMode =
          RxRef.a(InteractionMode.Mining);
        /// <summary>
        /// Outer Init; its own backing is the MonoBehaviour with the serialized fields, hence the
        /// backing.backing chains below.
        /// </summary>
        readonly MinecraftPlayUI.Init backing;
        readonly BlockInventory.Init blockInventory;
        readonly MinecraftUpgradables.MinecraftUpgradeModels upgradeModels;
        readonly Option<BlockMiningTutorial.Init> blockMiningTutorialInit;
        public readonly Option<ShopTutorialTrigger.Init> maybeShopTutorial;
        readonly DisposableTracker tracker = new DisposableTracker();
        /// <summary>
        /// Checked before each placement and set back to true whenever the touch is released.
        /// </summary>
        bool canPlaceBlocks = true;
        /// <summary>
        /// Initialised to construction time, so the afterPlacingDisableMiningFor window also blocks
        /// mining right after setup.
        /// </summary>
        float lastTimeBlockWasPlaced = Time.time;
        /// <summary>
        /// Time of the latest press or started interaction; compared with miningTappingTimeout to
        /// decide when a released tap stops mining.
        /// </summary>
        float lastTimeBlockWasClicked;
        /// <summary>
        /// The block being mined; None means no mining is in progress, which also lets held touches
        /// reach interactedAt on every frame.
        /// </summary>
        readonly IRxRef<Option<MiningInteraction>> miningInteraction =
          RxRef.a(Option<MiningInteraction>.None);

        /// <summary>
        /// Disposing the tracker ends each subscription and tracked sub-init created in the
        /// constructor.
        /// </summary>
        public void Dispose() => tracker.Dispose();
        
        public LoadingFinishedInit(
          MinecraftPlayUI.Init backing,
          BlockGridManager.BlockGridManagerArgs blockGridManagerArgs,
          MinecraftCar minecraftCar,
          MinecraftUpgradables.MinecraftUpgradeModels upgradeModels,
          MinecraftLevel level,
          bool wasLevelFinishedBefore, bool firstTimeExperience,
          Option<LevelSerializationModel> maybeLevelSerializationModel,
          Future<PlayScreen.Init.LevelInit.FinishCommonData> levelCompleted, 
          BuyCoinsDialog createBuyCoinsDialog,
          IRxVal<bool> showNoAdsButton,
          Option<ITLPIAB> iab,
          GameCoinsModel gameCoinsModel,
          IScreen<Screens.enums.ScreensEnum> playScreen,
          IObserver<ScreenEvent> eventStream,
          MinecraftPausePanelBinding minecraftPausePanel,
          ISerializedRW<BlockInventory.BlockInventoryData> inventoryRW
        ) {
          this.backing = backing;
          this.upgradeModels = upgradeModels;
          // The grid manager is owned here and disposed through the tracker.
          blockGridManager = new BlockGridManager(blockGridManagerArgs);
          tracker.track(blockGridManager);
          // The inventory gets a flag that is true while in Placing mode, and a per-type cap that
          // follows the backpack upgrade level through getMaxSizeInInventory.
          blockInventory = new BlockInventory.Init(
            this.backing.backing.inventory,
            currentInteractionMode.map(_ => _ == InteractionMode.Placing),
            type => upgradeModels.backpack.currentLevel.map(upgradableLevel =>
              getMaxSizeInInventory(type, upgradableLevel.data)
            ),
            upgradeModels.consumables
          );
          // A level finished before gets its mining tutorial object destroyed and no tutorial;
          // otherwise the tutorial is created and the pointer component is enabled only while the
          // pause state is PLAYING.
          blockMiningTutorialInit = level.miningTutorial.value
            .flatMap(tutorial => {
              if (wasLevelFinishedBefore) {
                Object.Destroy(tutorial.gameObject);
                return Option<BlockMiningTutorial.Init>.None;
              }
              var tuto = new BlockMiningTutorial.Init(
                tutorial, blockInventory, blockGridManager, currentInteractionMode
              );
              tracker.track(tuto);
              // track visibility
              backing.pauseState
                .map(pauseState_ => pauseState_ == PlayUI.PauseState.PLAYING)
                .subscribe(tracker, playing =>
                  backing.backing.interactionModePointer.enabled = playing
                );
              return tuto.some();
            });
          // show the pointer while the tutorial waits for a mode switch
          blockMiningTutorialInit.map(_ => _.state).extract().zip(currentInteractionMode,
            (placingTutorialOpt, placingMode) => placingTutorialOpt.valueOut(out var state) && (
              state == BlockMiningTutorial.State.Mining && placingMode != InteractionMode.Mining
              || state == BlockMiningTutorial.State.Placing && placingMode != InteractionMode.Placing
            )
          ).subscribe(tracker, backing.backing.interactionModePointer.gameObject.SetActive);
          // True while the mode is Placing; handed to the shop tutorial parameters below.
          var miningMode = currentInteractionMode.map(_ => _ == InteractionMode.Placing);

          Option<ShopTutorialTrigger.ShopTutorialParams>
            shopTutorialParams = F.none_;
          // The level's shop tutorial is set up only while the preference says unfinished;
          // otherwise its object is destroyed so it never appears.
          foreach (var sp in level.shopTutorial.value) {
            if (!shopTutorialFinished.strict.value) {
              shopTutorialParams = new ShopTutorialTrigger.ShopTutorialParams(
                sp, miningMode, backing.pauseButton.onClick
              ).some();
            }
            else Object.Destroy(sp.gameObject);
          }

          // The pause panel receives the shop tutorial parameters and the shared finished flag,
          // and creates the tutorial init used below.
          var pausePanelInit = new MinecraftPausePanelBinding.Init(
            minecraftPausePanel, upgradeModels, playScreen, createBuyCoinsDialog,
            gameCoinsModel, showNoAdsButton, eventStream, iab, shopTutorialParams, 
            blockGridManager, shopTutorialFinished.strict
          );
          tracker.track(pausePanelInit);

          maybeShopTutorial = pausePanelInit.upgradesAndConsumables.maybeShopTutorialInit;
          // The shop icon shows once the tutorial is finished, or while a tutorial exists in any
          // state but Disabled; with neither it stays hidden.
          shopTutorialFinished.strict.zip(maybeShopTutorial
            .map(_ => _.state).extract(),
            (tutorialFinished, maybeShopState) =>
              tutorialFinished || maybeShopState.fold(false, _state => _state != ShopTutorialTrigger.Init.State.Disabled)
          ).subscribe(tracker, backing.backing.shopIcon.SetActive);

          // Runs only when the pause panel created a shop tutorial.
          foreach (var shopTutorial in maybeShopTutorial) {
            // shop tutorial - display inventory hand while placing the purchased block
            shopTutorial.state.map(a => a == ShopTutorialTrigger.Init.State.PlacingStage)
              .zip(currentInteractionMode.map(a => a == InteractionMode.Mining), F.and2)
              .subscribe(tracker, backing.backing.inventoryHand.SetActive);
            // shop tutorial - display tint and change tint layer
            shopTutorial.state.subscribe(tracker, _state => {
              // The tutorial tint layer applies while the tutorial is active outside the Started
              // and Placing stages; in those two stages and when inactive the default layer
              // applies.
              pausePanelInit.tint.setSortingLayerOverride(
                shopTutorial.isActive() && !(
                  _state == ShopTutorialTrigger.Init.State.StartedStage || 
                  _state == ShopTutorialTrigger.Init.State.PlacingStage
                ) ? backing.backing.tutorialTintLayer : backing.backing.defaultTintLayer);
              // Tint taps are not forwarded while the tutorial is active, so the panel cannot be
              // dismissed through the tint.
              pausePanelInit.pausePanelBinding.tintClickForwarder.enabled = !shopTutorial.isActive();
              // The tint stays up during the active tutorial except in PlacingStage, leaving the
              // play area uncovered while the purchased block is placed.
              backing.backing.tint.SetActive(shopTutorial.isActive() && 
                                             !(_state == ShopTutorialTrigger.Init.State.PlacingStage));
              backing.backing.pauseHand.SetActive(_state == ShopTutorialTrigger.Init.State.StartedStage);
              
              // hide pause button when needed
              backing.pauseButtonGO.SetActive(
                _state != ShopTutorialTrigger.Init.State.PurchaseStage && 
                _state != ShopTutorialTrigger.Init.State.PlacingStage);
            });
            // Only a level completed with data.finished marks the shop tutorial done; a failed
            // level leaves it pending for the next load.
            levelCompleted.onComplete(data => {
              if (data.finished) shopTutorialFinished.strict.value = true;
            });
          }

          // A saved level supplies its day cycle state; without one the default state is used.
          var optionalLevelData = maybeLevelSerializationModel
            .flatMap(savedLevelModel => savedLevelModel.level);
          var dayCycleState = optionalLevelData.fold(
            DayCycle.defaultDayCycleState, 
            _=>_.dayCycleState
          );
          var dayCycle = new DayCycle(
            level.dayCycleBindings, blockGridManager, DayCycleTransitions.active, dayCycleState
          );
          tracker.track(dayCycle);

          // Fires on home click, map click, or app pause with true; the filter drops the false
          // signal sent when the app resumes.
          var levelCompletedOrAppPause = backing.home.onClick.join(pausePanelInit.mapButtonClick).join(
                      ASync.onAppPause.filter(_ => _).discardValue()
                     );

          // Purchased blocks live in their own preference, apart from the level save; they are
          // added to the inventory before any saved level inventory is added on top.
          var savedPurchasables = PrefVal.player.custom(
            "minecraft-purchasables",
            BlockInventory.BlockInventoryData.empty,
            inventoryRW
          );
          void savePurchasables() {
            savedPurchasables.value = blockInventory.purchasablesData();
          }
          foreach (var block in savedPurchasables.value.blocks)
            blockInventory.addBlocks(block.type, block.count);
          // Purchasables are saved on level completion and on home, map, app pause and restart.
          levelCompleted.onComplete(_ => savePurchasables());
          levelCompletedOrAppPause.join(backing.restart.onClick)
            .subscribe(tracker, _ => savePurchasables());
          // Runs only when the level has a save model: its stored inventory is added, and grid,
          // inventory, day cycle and car position are saved at the exit points.
          foreach (var levelSerializationModel in maybeLevelSerializationModel) {
            // died marks a save taken because the level ended without being finished.
            void saveBlocks(bool died) {
              levelSerializationModel.serialization.saveLevelData(
                blockGridManager, blockInventory, dayCycle.currentState,
                minecraftCar.body.position, died
              );
            }
            foreach (var block in levelSerializationModel.serialization.savedInventory.value.blocks)
              blockInventory.addBlocks(block.type, block.count);
            // Completion without data.finished saves with died true; home, map and pause save with
            // died false.
            levelCompleted.onComplete(data => saveBlocks(!data.finished));
            levelCompletedOrAppPause.subscribe(tracker, _ => saveBlocks(false));
            backing.resetLevelClicked.subscribe(tracker, _ => {
              // Confirming saves purchasables first, then clears the level save, unpauses and
              // pushes a restart event to the screen stream.
              backing.dialogFactory.strict.createShortInfo(
                "All your progress made in this level will be <color=#D84A38FF>deleted!</color>",
                "Reset",
                ModalDialog.ButtonType.NEGATIVE, new Vector2(),
                new ModalDialog.BA_Code(() => {
                  savePurchasables();
                  levelSerializationModel.serialization.resetSavedLevelData(blockInventory);
                  backing.resume(false);
                  eventStream.push(ScreenEventRestartClicked.instance(firstTimeExperience));
                }));
            });
          }

          // The progress bar empties from 1 to 0 over the base laser lifetime; when it ends the
          // mode falls back to Mining.
          var laserModel = upgradeModels.consumables.laser.a;
          var initialLaserDuration = laserModel.upgradable.initialValue.lifetimeDuration.seconds;
          var laserModeDurationTween = Tweener.tweenFillAmount(
            backing.backing.laserModeProgressBarFillImage, 1f, 0f, Eases.linear, initialLaserDuration
          ).managed();
          // Stopping the tween is tied to the tracker, so disposal leaves no running tween.
          tracker.track(new Subscription(() => laserModeDurationTween.stop()));
          laserModeDurationTween.onEnd.subscribe(tracker, _ =>
            currentInteractionMode.value = InteractionMode.Mining
          );
          // The timescale stretches the base tween to the upgraded lifetime: with a base of 10 s
          // and an upgraded lifetime of 20 s it is 0.5, so the bar takes 20 s to empty.
          laserModel.currentLevel.subscribe(tracker, levelData => {
            laserModeDurationTween.timescale = initialLaserDuration / levelData.data.lifetimeDuration.seconds;
          });

          // Speed and jump force are pushed to the car whenever their upgrade levels change.
          upgradeModels.carSpeed.currentLevel.subscribe(tracker, levelData =>
            minecraftCar.forceRight = levelData.data.carSpeed
          );
          upgradeModels.carJumpHeight.currentLevel.subscribe(tracker, levelData =>
            minecraftCar.jumpForce = levelData.data.carJumpForce
          );

          // Jump is driven by the on-screen button or InputController.playerActions.x, and only
          // reacts while actionsActive is true.
          var jumpButton = new PlayUI.PlayUIButton(
            backing.backing,
            new[] { backing.backing.jumpButton.gameObject },
            new[] { InputController.playerActions.x },
            null,
            () => backing.actionsActive.value
          );
          // toggleJump runs on both press and release, so the car's jump state flips once when the
          // button goes down and once when it comes up.
          jumpButton.onDown.join(jumpButton.onUp).subscribe(tracker, jumpHold => minecraftCar.toggleJump());

          // Leaving for level select unpauses before the event is pushed.
          pausePanelInit.mapButtonClick.subscribe(tracker, _ => {
            backing.resume(false);
            eventStream.push(ScreenEventLevelSelectClicked.instance);
          });

          // Each purchase adds one block; during the shop tutorial's PlacingStage the game resumes
          // and the inventory hand follows, vertically and every Update, the slot that received
          // the block.
          pausePanelInit.purchasedConsumable.subscribe(tracker, consumable => {
            var slotData = blockInventory.addBlocks(consumable.item.blockType, 1);
            if (
              maybeShopTutorial.valueOut(out var shopTutorialInit)
              && shopTutorialInit.state.value == ShopTutorialTrigger.Init.State.PlacingStage
            ) {
              var slotView = slotData.slotView;
              backing.resume(true);
              var followTarget = backing.backing.inventoryHand.EnsureComponent<FollowTarget>();
              followTarget.targetType = FollowTarget.TargetType.TRANSFORM;
              followTarget.target = slotView.transform;
              followTarget.type = FollowTarget.UpdateType.UPDATE;
              followTarget.y = true;
            }
          });

          // Ignored in Laser mode or with an empty inventory; otherwise flips between Mining and
          // Placing.
          backing.backing.miningToggleButton.uiClick
            .filter(_ => currentInteractionMode.value != InteractionMode.Laser && blockInventory.nonEmpty())
            .subscribe(tracker, _ =>
              currentInteractionMode.value = currentInteractionMode.value == InteractionMode.Mining
                ? InteractionMode.Placing
                : InteractionMode.Mining
            );

          // Touching the inventory switches to Placing under the same conditions.
          blockInventory.inventoryTouch
            .filter(_ => currentInteractionMode.value != InteractionMode.Laser && blockInventory.nonEmpty())
            .subscribe(tracker, _ => currentInteractionMode.value = InteractionMode.Placing);

          // Laser mode shows the line visual and progress bar and starts the timer tween; the
          // mining toggle is enabled in every mode but Placing.
          currentInteractionMode.subscribe(tracker, interactionMode => {
            var laserMode = interactionMode == InteractionMode.Laser;
            backing.backing.laserModeLineVisual.gameObject.SetActive(laserMode);
            backing.backing.laserModeProgressBarGO.SetActive(laserMode);
            backing.backing.miningToggleButton.setEnabled(interactionMode != InteractionMode.Placing);
            if (laserMode) laserModeDurationTween.play(true);
          });

          // The indicator is a fresh clone of the prefab and tracks miningInteraction.
          miningIndicator = new BlockActionIndicator.Init(
            backing.backing.miningGridIndicatorPrefab.clone(), upgradeModels, miningInteraction
          );
          tracker.track(miningIndicator);

          // Each new press records the click time, restarting the tapping timeout.
          backing.backing.blockPlacementZone.isHeldDown
            .filter(_ => _.isSome)
            .subscribe(tracker, _ => lastTimeBlockWasClicked = Time.time);

          // Emits the grid point at the moment of pressing and on every held frame.
          var heldDownGridPositions = backing.backing.blockPlacementZone.isHeldDown
            .collect(_ => _)
            .join(backing.backing.blockPlacementZone.onHoldEveryFrame)
            .map(pos => positionToGridPoint(pos));

          // Last grid point seen, replayed by releasedGridPositions so the release branch has a
          // cell.
          var lastGridPosition = default(Point2D);
          // After release, fires every LateUpdate while a mining interaction exists or the mode is
          // Placing, which drives the tapping timeout and continued mining.
          var releasedGridPositions = ASync.behaviour.onLateUpdate
            .filter(_ =>
              backing.backing.blockPlacementZone.isHeldDown.value.isNone
              && (miningInteraction.value.isSome || currentInteractionMode.value == InteractionMode.Placing)
            )
            .map(_ => lastGridPosition);

          // True when the previous event was a release, so a held touch only retargets mining on
          // the first frame of a press.
          var mouseWasUp = true;
          heldDownGridPositions.map(_ => F.t(true, _))
            .join(releasedGridPositions.map(_ => F.t(false, _)))
            .subscribe(tracker, tpl => {
              var (isHeldDown, gridPoint) = tpl;
              var now = Time.time;
              lastGridPosition = gridPoint;
              if (isHeldDown) {
                // A new interaction starts when none is active, or on a fresh press onto a cell
                // other than the current one; dragging with an active interaction keeps mining the
                // original block. Placing never creates an interaction, so each held frame reaches
                // interactedAt and dragging places along the path.
                if (
                  miningInteraction.value.isNone
                  || mouseWasUp && miningInteraction.value.map(_ => _.position).fold(true, point => point != gridPoint)
                ) {
                  lastTimeBlockWasClicked = now;
                  interactedAt(gridPoint);
                }
              }
              else {
                // Example: with a 0.2 s timeout and a tap whose last click was at 5.0 s, mining
                // continues until a LateUpdate after 5.2 s clears the interaction; a new press
                // before then refreshes the click time.
                var tappingTimedOut = now - lastTimeBlockWasClicked > backing.backing.miningTappingTimeout.seconds;
                if (miningInteraction.value.isSome && tappingTimedOut) {
                  miningInteraction.value = F.none_;
                }
                canPlaceBlocks = true;
              }
              mouseWasUp = !isHeldDown;

              // Mining progresses in both branches, so held blocks and recently tapped blocks both
              // take damage each frame.
              foreach (var interaction in miningInteraction.value) {
                // A cell that no longer holds the same block drops the interaction and shows an
                // interrupted indicator.
                if (interaction.isValid(blockGridManager)) {
                  var block = interaction.block;
                  var miningSpeedMultiplier = upgradeModels
                    .getToolsUpgradeModel(interaction.mineable.mineableWith)
                    .currentLevel.value.data.miningSpeedMultiplier;
                  // Damage grows by deltaTime divided by the tool's miningSpeedMultiplier: with a
                  // multiplier of 0.5 and blockHp 2, damage rises 2 per second and the block
                  // breaks after about 1 s.
                  block.damage += Time.deltaTime / miningSpeedMultiplier;
                  var blockHp = interaction.mineable.blockHp;
                  miningIndicator.updatePercentage(new Percentage(block.damage / blockHp));
                  if (block.damage >= blockHp) {
                    miningIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Completed);
                    completeMining(block);
                  }
                }
                else {
                  miningInteraction.value = F.none_;
                  miningIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Interrupted);
                }
              }
            });
        }

        /// <summary>
        /// Routes a pressed grid point by mode: Placing places a block when every gate passes,
        /// Mining starts a timed MiningInteraction, Laser removes the block at once.
        /// </summary>
        private void interactedAt(Point2D gridPoint) {
          switch (currentInteractionMode.value) {
            // player is placing blocks
            case InteractionMode.Placing:
              // A placement on a square the car overlaps fires onPlayerPlace instead of placing.
              if (blockGridManager.carIntersectsWithSquare(gridPoint)) backing.backing.onPlayerPlace.invoke();
              else {
                // Placement needs a selected type that neither tutorial forbids at this cell, at
                // least one in stock, canPlaceBlocks, and a cell inside the play zone; failing any
                // check does nothing.
                if (blockInventory.currentlySelectedBlockType.value.valueOut(out var type)
                  && !((blockMiningTutorialInit.valueOut(out var placingTutorial) && !placingTutorial.canPlaceBlock(type, gridPoint)) ||
                       (maybeShopTutorial.valueOut(out var placingShopTutorial) && !placingShopTutorial.canPlaceBlock(type, gridPoint)))
                  && blockInventory.amountOfBlocks(type) > 0
                  && canPlaceBlocks
                  && blockGridManager.minecraftPlayZone.insideZone(gridPoint)
                ) tryPlaceBlock(gridPoint, type);
              }
              break;
            // we are mining
            case InteractionMode.Mining:
            case InteractionMode.Laser:
              bool mining = currentInteractionMode.value == InteractionMode.Mining;
              // An empty cell yields nothing, so touching air does nothing in these modes.
              foreach (var block in blockGridManager.getBlock(gridPoint)) {
                // Indestructible blocks, blocks the mining tutorial disallows, and any touch while
                // the shop tutorial is active end the call.
                if (!block.blockType.destroyable
                  || (blockMiningTutorialInit.valueOut(out var miningTutorial) && !miningTutorial.canMineBlock(block))
                  || (maybeShopTutorial.valueOut(out var shopTutorial) && shopTutorial.isActive())
                ) return;
                if (mining) {
                  var elapsedTime = (Time.time - lastTimeBlockWasPlaced).seconds();
                  // Example: with the default 0.3 s, a Mining touch 0.2 s after the last placement
                  // is ignored.
                  if (elapsedTime < backing.backing.afterPlacingDisableMiningFor) return;
                  
                  if (block.blockType.mineable.value.valueOut(out var mineable)) {
                    miningIndicator.setPosition(BlockGridData.gridToWorldPos(gridPoint)); 
                    // Without the required tool, the no-tool indicator is shown and any
                    // interaction cleared.
                    if (MiningTools.has(mineable.mineableWith)) {
                      // If the block yields an obtainable type that has an inventory-full effect
                      // and that type is already at its cap, the effect plays and no mining
                      // starts; in every other case a MiningInteraction begins.
                      miningIndicator.cancelNoToolIndicator();
                      (
                        from obtainable in mineable.obtainableBlock.value
                        from effect in obtainable.inventoryIsFullEffect.value.filter(isInventoryFull(obtainable.blockType))
                        select effect
                      ).voidFold(
                          () => {
                            miningInteraction.value = new MiningInteraction(block, gridPoint, mineable).some();
                          },
                          block.tryToInvokeInventoryIsFullEffect
                        );
                    } else {
                      miningIndicator.invokeNoToolIndicator(mineable.mineableWith);
                      miningInteraction.value = F.none_;
                    }
                  } else {
                    // Blocks without mineable data cannot be mined and clear any interaction.
                    miningInteraction.value = F.none_;
                  }
                }
                else {
                  // Laser mode moves the beam to the cell and removes the block immediately, with
                  // no damage or tool check.
                  backing.backing.laserModeLineVisual.position = BlockGridData.gridToWorldPos(gridPoint);
                  completeMining(block);
                }
              }
              break;
            default:
              // Reached only for a value outside the three enum members.
              Log.d.error(
                $"Invalid interaction mode {currentInteractionMode.value} was set", backing.backing
              );
              break;
          }
        }

        /// <summary>
        /// The cap is the block's base size times the backpack multiplier, floored: 7 × 1.5 = 10.5
        /// gives 10, and 10 × 1.5 gives 15.
        /// </summary>
        static uint getMaxSizeInInventory(BlockType blockType, BackpackUpgradeData backpack) =>
          (uint) Mathf.FloorToInt(blockType.maxSizeInInventory * backpack.inventorySizeMultiplier);

        /// <summary>
        /// Full once stock has reached the cap for the current backpack level.
        /// </summary>
        bool isInventoryFull(BlockType blockType) =>
          blockInventory.amountOfBlocks(blockType) >= getMaxSizeInInventory(blockType, upgradeModels.backpack.currentLevel.value.data);

        /// <summary>
        /// Fires the mined event, then the added-to-inventory or inventory-full event depending on
        /// whether a drop fitted, clears the interaction and destroys the block object.
        /// </summary>
        void completeMining(Block block) {
          block.onBlockMinedEvent.invoke();
          (tryPutInInventory(block.blockType)
            ? block.onBlockMinedWhenAddedToInventory
            : block.onBlockMinedWhenInventoryFull).invoke();
          miningInteraction.value = F.none_;
          Object.Destroy(block.gameObject);
        }

        /// <summary>
        /// Screen z is set to the negated camera z, the distance ScreenToWorldPoint needs; for a
        /// camera at z = -10 facing +z the point lands on the z = 0 plane before conversion to a
        /// cell.
        /// </summary>
        Point2D positionToGridPoint(Vector3 position) {
          var vec = position.withZ(-backing.mainCamera.transform.position.z);
          var worldPos = backing.mainCamera.ScreenToWorldPoint(vec);
          var gridPos = blockGridManager.worldToGridPos(worldPos);
          return gridPos;
        }

        /// <summary>
        /// Only the first obtainable of the first mineable entry counts; one block is added unless
        /// that type is full. Returns false when nothing is obtainable, so completeMining then
        /// fires the inventory-full event.
        /// </summary>
        bool tryPutInInventory(BlockType blockType) {
          foreach (var mineable in blockType.mineable.value) {
            foreach (var obtainable in mineable.obtainableBlock.value) {
              var inventoryIsFull = isInventoryFull(obtainable.blockType);
              if (!inventoryIsFull) blockInventory.addBlocks(obtainable.blockType, 1);
              return !inventoryIsFull;
            }
          }
          return false;
        }

        /// <summary>
        /// Both types must be BlockTypeCraftable; otherwise, or when the table finds no valid
        /// combination, the result is None.
        /// </summary>
        Option<BlocksCraftingTable.CraftingCombinationResult> lookupCraftingCombination(
          BlockType b1, BlockType b2
        ) => from first in F.opt(b1 as BlockTypeCraftable)
             from second in F.opt(b2 as BlockTypeCraftable)
             from result in backing.backing._blockGridManagerParameters.craftingTable
                                    .lookupFirstValidCraftingCombination(first, second)
             select result;

        /// <summary>
        /// The placed copy gets tryPutInInventory as its callback; a laser block switches the mode
        /// to Laser, which starts the laser timer through the mode subscription.
        /// </summary>
        void instantiateBlock(Block block, Vector3 position) {
          var placedBlock = Object.Instantiate(block, position, Quaternion.identity);
          placedBlock.invokeOnPlaced(blockGridManager, upgradeModels, tryPutInInventory);
          if (placedBlock.blockType is BlockTypeLaser) {
            currentInteractionMode.value = InteractionMode.Laser;
          }
        }

        /// <summary>
        /// Byte-backed; Mining is the starting value of currentInteractionMode.
        /// </summary>
        public enum InteractionMode : byte {
          Placing,
          Mining,
          Laser
        }

        /// <summary>
        /// Snapshot of the mined block, its cell and its mining data; equality covers all three
        /// fields.
        /// </summary>
        public struct MiningInteraction : System.IEquatable<MiningInteraction> {
          public readonly Block block;
          public readonly Point2D position;
          public readonly BlockType.Mineable mineable;

          /// <summary>
          /// Valid only while the cell still holds this exact block; an empty cell or a different
          /// block makes it invalid.
          /// </summary>
          public bool isValid(BlockGridManager grid) {
            foreach (var currentBlock in grid.getBlock(position)) {
              return currentBlock == block;
            }
            return false;
          }

          public MiningInteraction(
            Block block, Point2D position, BlockType.Mineable mineable
          ) {
            this.block = block;
            this.position = position;
            this.mineable = mineable;
          }

          public override string ToString() =>
            $"MiningInteraction(block: {block}, position: {position}, mineable: {mineable})";

          /// <summary>
          /// Combines the field hashes with multiplier 397 inside unchecked, so overflow wraps
          /// instead of throwing; null references contribute 0.
          /// </summary>
          public override int GetHashCode() {
            unchecked {
              var hashCode = 0;
              hashCode = (hashCode * 397) ^ ((block != null) ? block.GetHashCode() : 0);
              hashCode = (hashCode * 397) ^ position.GetHashCode();
              hashCode = (hashCode * 397) ^ ((mineable != null) ? mineable.GetHashCode() : 0);
              return hashCode;
            }
          }

          public bool Equals(MiningInteraction other) =>
            block.Equals(other.block) && position.Equals(other.position) && mineable.Equals(other.mineable);

          /// <summary>
          /// Null or another type compares false; otherwise the typed Equals compares fields.
          /// </summary>
          public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            return obj is MiningInteraction && Equals((MiningInteraction) obj);
          }

          /// <summary>
          /// Both operators forward to Equals.
          /// </summary>
          public static bool operator ==(MiningInteraction left, MiningInteraction right) => left.Equals(right);

          public static bool operator !=(MiningInteraction left, MiningInteraction right) => !left.Equals(right);
        }
      }
    }
  }
}

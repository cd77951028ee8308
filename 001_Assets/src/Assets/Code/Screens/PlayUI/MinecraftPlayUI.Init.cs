using Assets.Code.Cars;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.PlayUI.minecraft;
using Assets.modules.screen_controller;
using Code.Blocks;
using Code.Blocks.MinecraftUpgradables;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using static Assets.Code.Init.ScreensInitPart;

namespace Assets.Code.Screens.PlayUI {
  public sealed partial class MinecraftPlayUI {
    public sealed partial class Init {
      /// <summary>
      /// Sets up the block-mining HUD for a level: the upgrades bought in the shop, the level saved before (its
      /// blocks and creatures are put back behind the loading cover, the car where it was), then the grid,
      /// inventory, tutorials and controls (<see cref="LoadingFinishedInit"/>) once that is done.
      /// </summary>
      public Init(
        MinecraftPlayUI backing, StandardPlayUIBaseParameters parameters, Camera mainCamera,
        MinecraftPausePanelBinding minecraftPausePanel, BuyCoinsDialog createBuyCoinsDialog,
        IRxVal<bool> showNoAdsButton, Option<ITLPIAB> iab, GameCoinsModel gameCoinsModel,
        IScreen<ScreensEnum> playScreen, com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
        MinecraftLevel level, MinecraftCar minecraftCar, NormalLevelInitParams normalModeParams,
        string levelLabel, bool firstTimeExperience,
        Future<PlayScreen.Init.LevelInit.FinishCommonData> levelCompleted,
        LazyVal<DialogFactory> dialogFactory
      ) : base(backing, parameters, minecraftPausePanel.pausePanelBinding) {
        this.backing = backing;
        this.mainCamera = mainCamera;
        this.dialogFactory = dialogFactory;
        resetLevelClicked = minecraftPausePanel.resetLevel.onClick;

        var upgradeModels = new MinecraftUpgradeModels(
          backing.backpack, backing.carSpeed, backing.carJumpHeight,
          backing.pickaxe, backing.axe, backing.shovel, backing.waterBucket, backing.lavaBucket,
          WithBlockType.a(backing.tnt, backing.tntType),
          WithBlockType.a(backing.nuke, backing.nukeType),
          WithBlockType.a(backing.waterBomb, backing.waterBombType),
          WithBlockType.a(backing.lavaBomb, backing.lavaBombType),
          WithBlockType.a(backing.goldenDuck, backing.goldenDuckType),
          WithBlockType.a(backing.creatureSpawner, backing.creatureSpawnerType),
          WithBlockType.a(backing.rocket, backing.rocketType),
          WithBlockType.a(backing.drill, backing.drillType),
          WithBlockType.a(backing.sponge, backing.spongeType),
          WithBlockType.a(backing.turret, backing.turretType),
          WithBlockType.a(backing.laser, backing.laserType)
        );

        // A block type is saved as its guid.
        var blockTypeRW = SerializedRW.guid.map(
          guid => backing.allBlockTypes.blockTypes.a.find(type => type.guid == guid),
          type => type.guid
        );
        var inventoryRW = BlockInventory.BlockInventoryData.rw(blockTypeRW);

        var maybeSerializationModel = Option<LevelSerializationModel>.None;
        if (level.currentLevelIsSaveable) {
          var serialization = new LevelSerialization(levelLabel, blockTypeRW, inventoryRW);
          maybeSerializationModel = new LevelSerializationModel(serialization, serialization.loadSavedData()).some();
        }

        var creatureSpawners = level.dayCycleBindings.creatureSpawners;
        var blockGridManagerArgs = backing._blockGridManagerParameters.args(creatureSpawners);

        void loadingFinished() {
          loadingFinishedInit = new LoadingFinishedInit(
            this, blockGridManagerArgs, minecraftCar, upgradeModels, level,
            normalModeParams.wasLevelFinishedBefore, firstTimeExperience, maybeSerializationModel, levelCompleted,
            createBuyCoinsDialog, showNoAdsButton, iab, gameCoinsModel, playScreen, eventStream,
            minecraftPausePanel, inventoryRW
          );
          tracker.track(loadingFinishedInit);
        }

        foreach (var model in maybeSerializationModel) {
          foreach (var savedLevel in model.level) {
            model.serialization.replaceBlocksAndCreatures(
              backing, normalModeParams.loading, blockGridManagerArgs, savedLevel, creatureSpawners,
              backing.allCreatures
            ).onComplete(_ => {
              foreach (var carPosition in savedLevel.playerPosition) {
                minecraftCar.transform.position += carPosition - (Vector3) minecraftCar.body.position;
              }
              loadingFinished();
            });
            return;
          }
        }
        loadingFinished();
      }

      public partial class LoadingFinishedInit {
        /// <summary>
        /// Puts the selected block from the inventory at the grid point: on an empty place, over a block that can
        /// be replaced, or on a block it crafts with (both become the crafted block). One block a touch.
        /// </summary>
        void tryPlaceBlock(Point2D gridPoint, BlockType type) {
          var position = (Vector3) BlockGridData.gridToWorldPos(gridPoint);
          var toPlace = type;
          foreach (var existing in blockGridManager.getBlock(gridPoint)) {
            var maybeCrafted = lookupCraftingCombination(existing.blockType, type);
            if (maybeCrafted.isNone && !existing.blockType.replaceable) return;
            foreach (var crafted in maybeCrafted) {
              toPlace = crafted.resultingBlockType;
              crafted.spawnVfx(position);
            }
            // leaves the grid now, so that the new block takes its place
            existing.gameObject.SetActive(false);
            Object.Destroy(existing.gameObject);
          }

          blockInventory.consumeBlock(type);
          instantiateBlock(toPlace.baseBlock, position);
          lastTimeBlockWasPlaced = Time.time;
          if (currentInteractionMode.value != InteractionMode.Placing) return; // a laser took over
          // with nothing left to place, back to mining (the mode button needs blocks in the inventory)
          if (blockInventory.isEmpty()) currentInteractionMode.value = InteractionMode.Mining;
          else canPlaceBlocks = false;
        }
      }
    }
  }
}

/*
 * Saves a level's blocks, active creatures, day-cycle state and player position to a per-level
 * file, keeps the block inventory in a player preference, and rebuilds a saved level in the scene.
 * saveLevelData groups scene blocks by type into grid positions and creatures by type and spawner,
 * stores the result and writes the inventory. resetSavedLevelData clears the file but still
 * rewrites the inventory. replaceBlocksAndCreatures waits for the loading cover, then runs four
 * steps in order through a coroutine, advancing progress after each, and completes its future when
 * they finish.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Code.Blocks;
using static Code.Blocks.BlockInventory;
using static Code.Blocks.DayCycle;
using com.beltelor.TLPLib.caching;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Filesystem;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Screens.PlayUI.minecraft {
  public struct LevelSerialization {
    readonly ICachedBlob<Option<SavedLevel>> savedLevelCache;

    public readonly PrefVal<BlockInventoryData> savedInventory;

    /// <summary>
    /// Unwraps the nested results of the cache read into a single Option, so a missing or empty
    /// entry comes out as None.
    /// </summary>
    public Option<SavedLevel> loadSavedData() =>
      savedLevelCache.read().flatMap(_ => _.value).flatten();

    public LevelSerialization(string levelLabel, ISerializedRW<BlockType> blockTypeRW, ISerializedRW<BlockInventoryData> inventoryRW) {
      // The file name includes levelLabel, so each level has its own save file, and None is the
      // value when nothing is stored.
      savedLevelCache = FileCachedBlob.a(
        SerializedRW.opt(SavedLevel.rw(blockTypeRW)), 
        PathStr.a(Application.persistentDataPath) / $"Minecraft-level-{levelLabel}.dat", 
        Option<SavedLevel>.None
      );
      // Unlike the level file, this key does not include levelLabel, so every level reads and
      // writes the same inventory value.
      savedInventory = PrefVal.player.custom(
        "minecraft-exploration-worlds-inventory", BlockInventoryData.empty, rw: inventoryRW
      );
    }

    public void saveLevelData(BlockGridManager blockGridManager, BlockInventory.Init blockInventory, State dayCycleState, Vector3 carPosition, bool died) {
      // Positions are stored as grid coordinates and turned back into world positions with
      // gridToWorldPos when the level is loaded.
      var blocks = blockGridManager.blocks
        .GroupBy(block => block.blockType, (blockType, blocksOfType) => 
          F.t(blockType, blocksOfType
            .Select(block => BlockGridData.worldToGridPos(block.transform.position))
            .ToImmutableArray()
          )
        ).ToImmutableArray();

      // The grouping key is the pair of creature type and spawner reference. Creatures with no
      // spawner are saved with a None guid and are later created from the full prefab list.
      var creatures = Creature.instances.__unsafe__active
        .GroupBy(creature => F.t(creature.type, creature.creatureSpawnerRef), (tpl, creaturesOfType) => {
          var (creatureType, maybeRef) = tpl;
          return F.t(
            creatureType,
            maybeRef.map(_ => _.guid),
            creaturesOfType.Select(c => c.transform.position).ToImmutableArray()
          );
        })
        .ToImmutableArray();

      var savedLevel = new SavedLevel(
        blocks: blocks, 
        creatures: creatures, 
        dayCycleState: dayCycleState,
        playerPosition: died ? F.none_ : carPosition.some()
      );

      // A failed store is only logged, and the inventory below is still written.
      var err = savedLevelCache.store(savedLevel.some());
      if (err.exceptionOut(out var exc)) 
        Log.d.error(LogEntry.fromException("Can't save level", exc));

      savedInventory.value = blockInventory.simpleBlocksData();
    }

    public void resetSavedLevelData(BlockInventory.Init blockInventory) {
      var err = savedLevelCache.clear();
      if (err.exceptionOut(out var exc)) 
        Log.d.error(LogEntry.fromException("Can't clear saved level cache", exc));

      savedInventory.value = blockInventory.simpleBlocksData();
    }

    public Future<Unit> replaceBlocksAndCreatures(MinecraftPlayUI backing, LoadingCoverBinding.Init loading, BlockGridManager.BlockGridManagerArgs blockGridManagerArgs, SavedLevel savedLevel, CreatureSpawner[] creatureSpawners, AllCreatures allCreatures) {
      var future = Future<Unit>.async(out var promise);

      // Loading starts only after the cover reports it is inactive, so a new load does not overlap
      // one that is still running.
      loading.isActive.filter(a => !a).toFuture().onComplete(_ => {
        loading.startedLoading(immediate: false);
        var currentProgress = 0f;
        ASync.NextFrame(backing.gameObject, () => {
          var actions = new Action[] {
            () => {
              var oldBlocks = Object.FindObjectsOfType<Block>();
              foreach (var o in oldBlocks) Object.Destroy(o.gameObject);
            },
            () => {
              var oldCreatures = Object.FindObjectsOfType<Creature>();
              foreach (var o in oldCreatures) Object.Destroy(o.gameObject);
            },
            () => {
              // These steps run after both destroy steps, so the old blocks and creatures are
              // cleared before new ones are placed.
              foreach (var (blockType, blocks) in savedLevel.blocks)
                foreach (var block in blocks) {
                  var position = BlockGridData.gridToWorldPos(block);
                  Object.Instantiate(blockType.baseBlock, position, Quaternion.identity);
                }
            },
            () => {
              foreach (var (creatureType, maybeGuid, positions) in savedLevel.creatures) {
                // If no spawner has the saved guid, an error is logged and that whole group of
                // creatures is skipped.
                if (maybeGuid.valueOut(out var guid)) {
                  creatureSpawners.find(cs => cs.guid == guid).voidFold(
                    () => Log.d.error($"Can't find {nameof(CreatureSpawner)} instance with guid {guid}"),
                    spawner => spawnCreature(spawner.creatures_, (creature, position) => spawner.spawnCreature(creature, position))
                  );
                } else spawnCreature(
                  allCreatures.creaturePrefabs.a.internalArray(), 
                  (creature, position) => Object.Instantiate(creature, position, Quaternion.identity)
                );

                // Picks the first prefab whose type matches and places one creature at each saved
                // position; if none matches, it logs an error and places nothing.
                void spawnCreature(Creature[] givenCreatures, Action<Creature, Vector2> spawningAction) =>
                  givenCreatures.find(c => c.type == creatureType).voidFold(
                    () => Log.d.error($"{nameof(givenCreatures)} doesn't contain a creature with type {creatureType}"),
                    prefab => {
                      foreach (var position in positions) 
                        spawningAction(prefab, position);
                    }
                  );
              }
            }
          };

          // With four steps each one adds 0.25, so progress goes 0.25, 0.5, 0.75, 1.0.
          var step = 1f / actions.Length;
          new UnityCoroutine(
            backing, ASync.overNYieldInstructions(actions, actions.Length - 1, (action, _) => {
              action();
              loading.setProgress(currentProgress += step);
            })
          ).onFinish += () => {
            promise.complete(F.unit);
            loading.finishedLoading();
          };
        });
      });

      return future;
    }
  }
}

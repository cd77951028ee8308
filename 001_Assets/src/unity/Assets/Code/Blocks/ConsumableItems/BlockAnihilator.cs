/*
 * On placement, reads the per-level block count and step time for a drill or rocket, then runs a
 * coroutine that pushes the `block` one grid cell at a time in a fixed direction. Each occupied
 * destroyable cell is cleared and counted. Empty cells are crossed without counting. A
 * non-destroyable cell ends the run early. When the run ends, the self-destroy events fire and
 * this object is destroyed after `selfDestroyDuration`.
 */
using UnityEngine;
using System.Collections;
using Code.Blocks.MinecraftUpgradables;
using CreateDerived = AdvancedInspector.CreateDerivedAttribute;
using JetBrains.Annotations;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Tween.fun_tween;
using com.beltelor.TLPLib.Tween.fun_tween.serialization.eases;
using static com.beltelor.TLPLib.Functional.F;

namespace Code.Blocks.ConsumableItems { 
  public class BlockAnihilator : Block {
    [SerializeField] SerializedEase ease = new SerializedEase(SimpleSerializedEase.QuadOut);
    
    public enum Type : byte { Drill, Rocket }
    [SerializeField] Type _type;
    public Type type => _type;

    [SerializeField, NotNull] Code.Blocks.Block block;
    /// <summary>
    /// Together with `stepDirectionY`, this gives the grid offset added on every step; for example,
    /// (1, 0) moves one cell along +X.
    /// </summary>
    [SerializeField, Range(-1, 1)] int stepDirectionX;
    [SerializeField, Range(-1, 1)] int stepDirectionY;
    [SerializeField, Range(0, 60)] float selfDestroyDuration;
    [SerializeField, Range(0, 60)] float delayBeforeStart;

    [SerializeField, CreateDerived, NotNull] CodeEvent[] 
      onTargetBlockDestroy = CodeEvent.empty,
      onSelfDestroy = CodeEvent.empty,
      onTargetBlockHit = CodeEvent.empty;
    
    [SerializeField, Range(0, 60)] float moveThroughAirDurationPerBlock = .5f;

    protected override void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradeModels models) {
      base.invokeOnPlaced(gridManager, models);
      var isDrill = type == Type.Drill;
      var isRocket = type == Type.Rocket;
      // `opt(isDrill)` yields Some(isDrill) only when the type is Drill or Rocket. None takes the
      // logged fallback of 3 blocks and 2.5 s. Some(false) means Rocket and reads the rocket
      // model's current level.
      var (amountOfBlocksToDestroy, timeToWaitBeforeDestroyingBlock) = (isDrill || isRocket)
        .opt(isDrill)
        .fold(() => {
          Log.d.error($"Unhandled {nameof(BlockAnihilator)} of type {type}");
          return t(3u, Duration.fromSeconds(2.5f));
        },
        drill => {
          var level = (drill ? models.consumables.drill : models.consumables.rocket).a.currentLevel.value.data;
          return t(level.amountOfBlocksToDestroyInItsWay, level.timeToWaitBeforeEachBlock);
        });
      StartCoroutine(moveBlock(gridManager, amountOfBlocksToDestroy, timeToWaitBeforeDestroyingBlock));
    }

    IEnumerator moveBlock(BlockGridManager grid, uint amountOfBlocksToDestroy, Duration timeToWaitBeforeDestroyingBlock) {
      if (delayBeforeStart > 0f) yield return new WaitForSeconds(delayBeforeStart);
      
      var destroyedBlocksCount = 0;
      // Both waits are built once and reused on every iteration, and each matches the duration
      // passed to the `moveTo` before it.
      var wait = new WaitForSeconds(timeToWaitBeforeDestroyingBlock.seconds);
      var waitForMoveThroughAirAnimation = new WaitForSeconds(moveThroughAirDurationPerBlock);

      while(destroyedBlocksCount < amountOfBlocksToDestroy) {
        // The grid position is recomputed from the block's transform on every step, so each step
        // starts from the cell the previous move reached.
        var startPos = grid.worldToGridPos(block.gameObject.transform.position);
        var destination = startPos + new Point2D(stepDirectionX, stepDirectionY);
        // An occupied target fires the hit event even when it cannot be destroyed.
        if (grid.getBlock(destination).valueOut(out var targetBlock)) {
          onTargetBlockHit.invoke();
          if (targetBlock.blockType.destroyable) {
            targetBlock.onBlockMinedEvent.invoke();
            Destroy(targetBlock.gameObject);
            onTargetBlockDestroy.invoke();
            destroyedBlocksCount++;
            block.moveTo(destination, grid, timeToWaitBeforeDestroyingBlock.seconds, ease.ease);
            yield return wait;
          }
          else {
            // A non-destroyable block stops the run before the count is reached and goes straight
            // to self-destruction.
            break;
          }
        }
        else {
          // Crossing an empty cell does not increase `destroyedBlocksCount`, so only actual
          // destructions count toward the limit.
          block.moveTo(destination, grid, moveThroughAirDurationPerBlock, Eases.linear);
          yield return waitForMoveThroughAirAnimation;
        }
      }
      onSelfDestroy.invoke();
      // Unity removes the object after `selfDestroyDuration` seconds, which leaves that long for
      // effects started by `onSelfDestroy`.
      Destroy(gameObject, selfDestroyDuration);
    }
  }
}

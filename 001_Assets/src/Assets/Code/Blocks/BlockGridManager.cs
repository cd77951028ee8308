/*
 * Keeps a grid of blocks in step with the block instances that are currently active, and runs
 * neighbour interactions, falling sand and flowing liquid over that grid. Any change to the grid
 * marks the changed cell and its eight neighbours in three dirty sets. Three timers drain these
 * sets: the per-frame timer runs interactions, the liquid tick runs two-pass liquid flow, and the
 * sand tick runs sand falls. Black holes, block streams and swap events create or destroy blocks,
 * and the car's colliders decide whether sand may move or blocks may spawn. Every subscription and
 * timer is registered with one tracker, and Dispose releases them all.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using PlayScreen = Assets.Code.Screens.PlayScreen;
using static Assets.Code.Screens.PlayScreen.Init;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Tween.fun_tween;
using Assets.MiniScripts.CodeEvents;
using UnityEngine;
using Debug = UnityEngine.Debug;
using static com.beltelor.TLPLib.Functional.F;

namespace Code.Blocks {
  public class BlockGridManager : IDisposable {
    public readonly BlockGridData data;
    private readonly CreatureSpawner[] creatureSpawners;

    public readonly MinecraftPlayZone minecraftPlayZone;

    public IEnumerable<Block> blocks => data.blocks;

    /// <summary>
    /// Stops every subscription and timer the constructor registered with tracker. The grid data
    /// itself is left as it is.
    /// </summary>
    public void Dispose() => tracker.Dispose();

    /// <summary>
    /// Cells whose neighbour interactions must be recomputed. This set is drained every frame.
    /// </summary>
    private readonly HashSet<Point2D>
      notifyChanged = new HashSet<Point2D>();
    /// <summary>
    /// Cells to re-check for sand movement on the next sand tick.
    /// </summary>
    private readonly HashSet<Point2D>
      notifySandChangedDelayed = new HashSet<Point2D>();
    /// <summary>
    /// Cells to re-check for liquid flow on the next liquid tick.
    /// </summary>
    private readonly HashSet<Point2D>
      notifyLiquidChangedDelayed = new HashSet<Point2D>();

    /// <summary>
    /// Scratch list shared by all three drain loops. Each loop fills it and clears it before
    /// returning, so the next loop starts with an empty list.
    /// </summary>
    private readonly List<Point2D> tempCopy = new List<Point2D>();
    private readonly DisposableTracker tracker = new DisposableTracker();

    /// <summary>
    /// Stays empty until the play screen is initialized. Until then, every car intersection check
    /// returns false.
    /// </summary>
    private ImmutableList<Collider2D> allCarColliders
      = ImmutableList<Collider2D>.Empty;


    /// <summary>
    /// Seeded from the current time and advanced by reference each time data.rngBlocks shuffles
    /// spawn candidates.
    /// </summary>
    private Rng rng = Rng.now;

    public BlockGridManager(BlockGridManagerArgs args) {
      data = new BlockGridData();
      creatureSpawners = args.creatureSpawners;

      // ----- Physics calculation event subscribing

      data.blockChanges
          .subscribe(tracker, blockGridChange => {
             // Marks the 3x3 area around a change in all three sets. For example, a change at
             // (4,7) marks x 3..5 and y 6..8, which is nine cells. Repeated marks collapse because
             // the sets are HashSets.
             void processPoint(Point2D point) {
               for (var dx = -1; dx <= 1; dx++) {
                 for (var dy = -1; dy <= 1; dy++) {
                   var p = new Point2D(point.x + dx, point.y + dy);
                   notifyChanged.Add(p);
                   notifySandChangedDelayed.Add(p);
                   notifyLiquidChangedDelayed.Add(p);
                 }
               }
             }

             processPoint(blockGridChange.point);
           });

      // ----- Block instance pool events

      args.blockInstances
          .track(
            tracker,
            onBlockEnabled,
            onBlockDisabled
          );

      // Every 0.2 seconds while the black hole is alive, any block in the grid cell under it is
      // destroyed.
      args.blackholeInstances
          .track(tracker, blackhole => {
            var t = blackhole.transform;
            tracker.track(
              ASync.EveryXSeconds(
                .2f, blackhole, () => {
                  var point = worldToGridPos(t.position);
                  getBlock(point).forEach(b => UnityEngine.Object.Destroy(b.gameObject));
                  return true;
                }
              )
            );
          });

      // spawnedTime is reset only when a block actually spawns. A stream whose spawnTime has
      // passed but whose cell is taken, or overlapped by the car, therefore spawns on the first
      // frame both conditions clear.
      args.blockStreamInstances
          .track(tracker, blockStream => {
            var t = blockStream.transform;
            var spawnedTime = Time.time;
            tracker.track(
              ASync.EveryFrame(
                blockStream, () => {
                  var time = Time.time;
                  if (
                    spawnedTime + blockStream.spawnTime < time
                    &&
                    !isPositionTaken(t.position)
                    &&
                    !carIntersectsWithSquare(t.position)
                  ) {
                    blockStream.spawnBlock();
                    spawnedTime = time;
                  }
                  return true;
                }
              )
            );
          });

      // ----- Event handling

      SwapBlocksCodeEvent.onEvent_.subscribe(
        tracker,
        evt => {
          // The position is read before the event object is destroyed. The replacement is created
          // only if the grid cell at that position is free.
          var point = evt.transform.position;
          UnityEngine.Object.Destroy(evt.gameObject);
          if (!isPositionTaken(point)) UnityEngine.Object.Instantiate(evt.swapTo, point, Quaternion.identity);
        });

      PlayScreen.onPlayScreenInitialized(
        ps => allCarColliders = ps
                                .car.GetComponentsInChildren<Collider2D>()
                                .ToImmutableList()
      );

      // ----- Liquid calculation

      tracker.track(ASync.EveryFrame(() => {
        // Cells are processed from the highest y down, and left to right within a row. The set is
        // cleared before processing, so any marks raised during processing are handled on the next
        // frame.
        tempCopy.AddRange(
          notifyChanged
            .OrderBy(p => -p.y)
            .ThenBy(p => p.x)
        );
        notifyChanged.Clear();
        foreach (var point in tempCopy) calculateInteractions(point);
        tempCopy.Clear();

        return true;
      }));


      // ----- Liquid timed calculation (Liquids)

      tracker.track(
        ASync.EveryXSeconds(
          args.liquidMoveTickSeconds,
          () => {
            // Cells are processed bottom row first. Step 1 runs over every cell before step 2
            // starts, so pressure is decided only after all pulls for this tick have been issued.
            tempCopy.AddRange(
              notifyLiquidChangedDelayed
                .OrderBy(p => p.y)
                .ThenBy(p => p.x));
            notifyLiquidChangedDelayed.Clear();
            foreach (var point in tempCopy)
              calculateLiquidPhysicsStep1(point, args.liquidMoveTickSeconds);
            foreach (var point in tempCopy)
              calculateLiquidPhysicsStep2(point, args.liquidMoveTickSeconds);
            tempCopy.Clear();

            return true;
          }
        )
      );
      
      // ----- Timed calculation (Sand)
      tracker.track(
        ASync.EveryXSeconds(
          args.sandMoveTickSeconds,
          () => {
            // Bottom rows go first, so a lower grain moves out before the grain above it checks
            // the cell below.
            tempCopy.AddRange(
              notifySandChangedDelayed
                .OrderBy(p => p.y)
                .ThenBy(p => p.x));
            notifySandChangedDelayed.Clear();
            foreach (var point in tempCopy)
              calculateSandPhysics(point, args.sandMoveTickSeconds);
            tempCopy.Clear();

            return true;
          }
        )
      );
      
      // The play zone is built from whatever undestroyable blocks the grid holds once the
      // constructor has set up its trackers.
      var blocksForPlayZone = data.blocksWithPosition.Where(blockWithPos => blockWithPos.block.blockType is BlockTypeUndestroyable).ToImmutableList();
      minecraftPlayZone = MinecraftPlayZone.createZone(blocksForPlayZone);
    }

    /// <summary>
    /// The grid cell comes from the block's current world position. If the cell is already
    /// occupied, the block is not registered, blockAddedToManager is not called, and only an error
    /// is logged.
    /// </summary>
    private void onBlockEnabled(Block block) {
      var enabledPosition = worldToGridPos(block.transform.position);
      var success = data.addBlockToGrid(enabledPosition, block);
      if (success) block.blockAddedToManager(this);
      else
        Log.d.error(
          $"Trying to add block {block} to grid slot:{enabledPosition} "
          + $"but the slot is already taken by {getBlock(enabledPosition)}",
          block
        );
    }

    /// <summary>
    /// Removes whatever occupies the block's current cell. An empty cell, or a cell holding a
    /// different block, is logged as an error; in the second case that other block is still
    /// removed.
    /// </summary>
    private void onBlockDisabled(Block block) {
      var gridPos = worldToGridPos(block.transform.position);
      removeBlock(gridPos).voidFold(
        () => Log.d.error(
          $"Trying to remove block from grid slot:{gridPos} "
          + "but no such block can be found",
          block
        ),
        b => {
          if (block != b) Log.d.error(
            $"Tried to remove block:{block} "
            + $"from grid slot:{gridPos} "
            + $"but found and removed a different block:{b}"
          );
        }
      );
    }

    /// <summary>
    /// Writes straight into the grid data. Unlike onBlockEnabled, it does not call
    /// blockAddedToManager.
    /// </summary>
    public bool addBlockToGrid(Point2D point, Block block)
      => data.addBlockToGrid(point, block);

    /// <summary>
    /// Runs the four side neighbours in the order right, down, left, up. A pair of adjacent dirty
    /// cells is visited once from each of the two cells.
    /// </summary>
    private void calculateInteractions(Point2D point) {
      foreach (var block in getBlock(point)) {
        calculateInteraction(
          block, point.right, Block.InteractionSide.Right
        );
        calculateInteraction(
          block, point.down, Block.InteractionSide.Bottom
        );
        calculateInteraction(
          block, point.left, Block.InteractionSide.Left
        );
        calculateInteraction(
          block, point.up, Block.InteractionSide.Top
        );
      }
    }

    /// <summary>
    /// Both blocks are told about each other, each with the side as seen from itself.
    /// </summary>
    private void calculateInteraction(
      Block block, Point2D target, Block.InteractionSide dir
    ) {
      foreach (var otherBlock in getBlock(target)) {
        block.interactWith(otherBlock.blockType, dir);
        otherBlock.interactWith(block.blockType, dir.inverse());
      }
    }

    /// <summary>
    /// The target must be empty or hold a liquid; a liquid block there is swapped, not blocked. If
    /// the car overlaps the target, pos is re-marked so it is retried on the next sand tick.
    /// </summary>
    private bool tryMoveSandTo(Block block, Point2D pos, Point2D target, float duration) {
      Option<Block> option = this.getBlock(target);
      if (option.isNone || option.__unsafeGetValue is LiquidBlock) {
        if (carIntersectsWithSquare(target)) {
          this.notifySandChangedDelayed.Add(pos);
          return false;
        } else {
          block.moveOrSwap(target, this, duration);
          return true;
        }
      }
      else return false;
    }

    /// <summary>
    /// Tries down first, then a slide left, then a slide right. A slide needs the diagonal-below
    /// cell to be free of non-liquid blocks and the car, and it moves the grain sideways only.
    /// Example: sand at (5,5), stone at (5,4), and (4,4) and (4,5) free; the grain moves to (4,5)
    /// and falls on a later tick. The method returns true only if a move started.
    /// </summary>
    private bool calculateSandPhysics(Point2D pos, float duration) {
      foreach (var block in getSandBlock(pos))
      {
        if (this.tryMoveSandTo(block, pos, pos.down, duration))
        {
          return true;
        }
        else if ((!this.canSandSlideTo(pos.down.left) || !this.tryMoveSandTo(block, pos, pos.left, duration)) && (!this.canSandSlideTo(pos.down.right) || !this.tryMoveSandTo(block, pos, pos.right, duration)))
        {
          return false;
        }
        else
          return true;
      }
      return false;
    }

    /// <summary>
    /// A liquid at the target does not stop a slide.
    /// </summary>
    private bool canSandSlideTo(Point2D target)
      => !isPositionTakenByNonLiquid(target) && !carIntersectsWithSquare(target);

    /// <summary>
    /// Works on the liquid block above pos and pulls it down into pos when pos is free. Otherwise
    /// it moves the liquid to the upper-left cell when that cell and pos.left are free and no
    /// liquid sits above it, and failing that to the upper-right cell under the same rule.
    /// </summary>
    private void calculateLiquidPhysicsStep1(Point2D pos, float duration) {
      if (Application.isEditor)
        Debug.DrawLine(
          BlockGridData.gridToWorldPos(pos), BlockGridData.gridToWorldPos(pos) + new Vector2(1f, 1), Color.red
        );
      foreach (var block in getLiquidBlock(pos.up)) {
        if (!data.isPositionTaken(pos)) {
          block.moveTo(pos, this, duration, Eases.linear);
        }
        else if (
          !data.isPositionTaken(pos.up.left)
          && !data.isPositionTaken(pos.left)
          && !isPositionTakenByLiquid(pos.up.left.up)
        ) {
          block.moveTo(pos.up.left, this, duration, Eases.linear);
        }
        else if (
          !data.isPositionTaken(pos.up.right)
          && !data.isPositionTaken(pos.right)
          && !isPositionTakenByLiquid(pos.up.right.up)
        ) {
          block.moveTo(pos.up.right, this, duration, Eases.linear);
        }
      }
    }

    /// <summary>
    /// Skips liquid that moved this tick or has nothing below it, since that liquid falls in step
    /// 1. A moving block above pushes the liquid towards a free side; when both sides are taken,
    /// the pressure is handed to the side neighbours. The block then flows one cell in its pressure
    /// direction if that cell is free, and otherwise keeps its pressure for later ticks.
    /// </summary>
    private void calculateLiquidPhysicsStep2(Point2D pos, float duration) {
      foreach (var block in getLiquidBlock(pos)) {
        if (block.movedThisFrame) continue;
        if (!data.isPositionTaken(pos.down)) continue;

        if (isPositionTakenByMovingBlock(pos.up)) {
          if (!data.isPositionTaken(pos.left)) {
            block.pressure = LiquidBlock.Pressure.ToLeft;
          }
          else if (!data.isPositionTaken(pos.right)) {
            block.pressure = LiquidBlock.Pressure.ToRight;
          }
          else {
            setPressure(pos.left, LiquidBlock.Pressure.ToLeft);
            setPressure(pos.right, LiquidBlock.Pressure.ToRight);
          }
        }

        if (block.pressure == LiquidBlock.Pressure.None) continue;

        // Only ToLeft maps to the left cell; any other non-None value goes right.
        var pressurePosition = block.pressure == LiquidBlock.Pressure.ToLeft
          ? pos.left
          : pos.right;
        // The pressure is passed on to liquid in the target cell before the move, so a blocked
        // push still spreads along a row of liquid.
        setPressure(pressurePosition, block.pressure);
        if (data.isPositionTaken(pressurePosition)) continue;
        block.moveTo(pressurePosition, this, duration, Eases.linear);
      }
    }

    /// <summary>
    /// Sets pressure only on surface liquid, meaning liquid with no liquid directly above it. The
    /// cell is re-marked so it is re-examined on the next frame and the next liquid tick.
    /// </summary>
    private void setPressure(Point2D pos, LiquidBlock.Pressure pressure) {
      foreach (var localBlock in getLiquidBlock(pos)) {
        if (!isPositionTakenByLiquid(pos.up)) {
          localBlock.pressure = pressure;
          notifyChanged.Add(pos);
          notifyLiquidChangedDelayed.Add(pos);
        }
      }
    }

    public bool carIntersectsWithSquare(Point2D target) 
      => carIntersectsWithSquare(BlockGridData.gridToWorldPos(target));

    /// <summary>
    /// Checks the car colliders' bounds against a box of one block's size centred on the point.
    /// </summary>
    private bool carIntersectsWithSquare(Vector2 target) {
      var newBounds = new Bounds(target, BlockGridData.blockDimensions);
      return allCarColliders.Any(
        collider => collider.bounds.Intersects(newBounds)
      );
    }

    private bool isPositionTakenByNonLiquid(Point2D point) =>
      data.isPositionTaken(point) && !isPositionTakenByLiquid(point);

    /// <summary>
    /// Returns false for an empty cell.
    /// </summary>
    public
      bool isPositionTakenByLiquid(Point2D point) {
      var block = getBlock(point);
      return block.exists(b => b is LiquidBlock);
    }

    private bool isPositionTakenByMovingBlock(Point2D point) {
      var block = getBlock(point);
      return block.exists(b => b.isMovingBlock);
    }

    public Option<Block> getBlock(Point2D point) => data.getBlock(point);

    private Option<LiquidBlock> getLiquidBlock(Point2D point) {
      var block = getBlock(point);
      return block.flatMap(a => opt(a as LiquidBlock));
    }

    private Option<SandBlock> getSandBlock(Point2D point) {
      var block = getBlock(point);
      return block.flatMap(a => opt(a as SandBlock));
    }

    public bool isPositionTaken(Vector2 point)
      => data.isPositionTaken(worldToGridPos(point));

    public bool isPositionTaken(Point2D point) => data.isPositionTaken(point);

    public Point2D worldToGridPos(Vector2 vector) => BlockGridData.worldToGridPos(vector);

    /// <summary>
    /// Returns none when there is no car instance. Otherwise it scans blocks in random order and
    /// accepts the first non-liquid block that has two free cells above it, lies within the
    /// distance ring around the car body, and has no creature in the cell above it. The result is
    /// the world position of that cell above.
    /// </summary>
    public Option<Vector2> getMonsterSpawnPosition(
      float distanceFromPlayer, float distanceToSpawn
    ) {
      var playerTransform
        = PlayScreen.carInstance.map(car => car.body.transform);
      foreach (var t in playerTransform) {
        var center = t.position;
        foreach (var pair in data.rngBlocks(ref rng)) {
          if (
            !data.isPositionTaken(pair.Key.up) &&
            !data.isPositionTaken(pair.Key.up.up) &&
            !(pair.Value is LiquidBlock)
          ) {
            var pos = pair.Value.transform.position;
            if (isInSpawnDistance(center, distanceFromPlayer, distanceToSpawn, pos)) {
              var target = BlockGridData.gridToWorldPos(
                new Point2D(pair.Key.x, pair.Key.y + 1)
                );
              if (!isMonsterThere(target)) return some(target);
            }
          }
        }
      }

      return none<Vector2>();
    }

    /// <summary>
    /// Checks every creature of every spawner and stops at the first one that overlaps the
    /// position.
    /// </summary>
    private bool isMonsterThere(Vector2 position) {
      foreach (var spawner in creatureSpawners) {
        foreach (var creature in spawner.spawnedCreatures) {
          if (isCreatureInPosition(position, creature))
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns false whenever the cell is empty, whatever the creature overlaps.
    /// </summary>
    public bool creatureIntersectsWithSquare(Point2D point, Creature creature) {
      bool isBlockInPoint() => data.getBlock(point).isSome;

      return isBlockInPoint() && isCreatureInPosition(BlockGridData.gridToWorldPos(point), creature);
    }

    private bool isCreatureInPosition(Vector2 pos, Creature creature) {
      // The box is half a block in size, so a creature must overlap the middle part of the cell to
      // count.
      var bounds = new Bounds(pos, BlockGridData.blockDimensions / 2f);
      return creature.allColliders.Any(
        collider => collider.bounds.Intersects(bounds)
      );
    }

    /// <summary>
    /// Compares squared distances, so no square root is needed, and only x and y are used. Both
    /// bounds are inclusive. Example: for the range 5 to 10 and an offset of (6,8), the squared
    /// distance is 100, which is at most 100, so the target is accepted.
    /// </summary>
    private static bool isInSpawnDistance(
      Vector3 center, float distanceFromPlayer, float distanceToSpawn,
      Vector3 target) {
      var distFromSq = distanceFromPlayer * distanceFromPlayer;
      var distToSq = distanceToSpawn * distanceToSpawn;

      var xDist = target.x - center.x;
      var yDist = target.y - center.y;

      var dist = xDist * xDist + yDist * yDist;
      return distFromSq <= dist && dist <= distToSq;
    }

    /// <summary>
    /// Returns the block that was removed. When the cell is empty, the data is left untouched and
    /// none is returned.
    /// </summary>
    public Option<Block> removeBlock(Point2D point) {
      var block = getBlock(point);
      if (block.isSome) {
        data.removeBlock(point);
      }

      return block;
    }

    /// <summary>
    /// Settings and instance trackers passed into the manager's constructor. The two tick lengths
    /// are in seconds.
    /// </summary>
    public struct BlockGridManagerArgs : IEquatable<BlockGridManagerArgs> {
      public readonly float liquidMoveTickSeconds;
      public readonly float sandMoveTickSeconds;
      public readonly CreatureSpawner[] creatureSpawners;
      public readonly ActiveInstanceTracker<Block> blockInstances;
      public readonly ActiveInstanceTracker<BlackHole> blackholeInstances;
      public readonly ActiveInstanceTracker<BlockStream> blockStreamInstances;

      public BlockGridManagerArgs(
        float liquidMoveTickSeconds, float sandMoveTickSeconds,
        CreatureSpawner[] creatureSpawners,
        ActiveInstanceTracker<Block> blockInstances,
        ActiveInstanceTracker<BlackHole> blackholeInstances,
        ActiveInstanceTracker<BlockStream> blockStreamInstances) {
        this.liquidMoveTickSeconds = liquidMoveTickSeconds;
        this.sandMoveTickSeconds = sandMoveTickSeconds;
        this.creatureSpawners = creatureSpawners;
        this.blockInstances = blockInstances;
        this.blackholeInstances = blackholeInstances;
        this.blockStreamInstances = blockStreamInstances;
      }

      public override string ToString() =>
        $"{nameof(BlockGridManagerArgs)}(" +
        $"{nameof(liquidMoveTickSeconds)}: {liquidMoveTickSeconds}, " +
        $"{nameof(sandMoveTickSeconds)}: {sandMoveTickSeconds}, " +
        $"{nameof(creatureSpawners)}: {creatureSpawners}, " +
        $"{nameof(blockInstances)}: {blockInstances}, " +
        $"{nameof(blackholeInstances)}: {blackholeInstances}, " +
        $"{nameof(blockStreamInstances)}: {blockStreamInstances})";

      /// <summary>
      /// Combines the fields with the usual multiply-by-397 XOR mix. Null references contribute 0.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          int hashCode = liquidMoveTickSeconds.GetHashCode();
          hashCode = (hashCode * 397) ^ sandMoveTickSeconds.GetHashCode();
          hashCode = (hashCode * 397) ^ (
                       creatureSpawners != null
                         ? creatureSpawners.GetHashCode() : 0
                     );
          hashCode
            = (hashCode * 397) ^ (
                blockInstances != null ? blockInstances.GetHashCode() : 0
              );
          hashCode
            = (hashCode * 397) ^ (
                blackholeInstances != null ? blackholeInstances.GetHashCode() : 0
              );
          hashCode
            = (hashCode * 397) ^ (
                blockStreamInstances != null
                  ? blockStreamInstances.GetHashCode() : 0
              );
          return hashCode;
        }
      }

      /// <summary>
      /// The array and the trackers are compared with their own Equals. For the array this is
      /// reference equality, not a comparison of its contents.
      /// </summary>
      public
        bool Equals(BlockGridManagerArgs other) =>
        liquidMoveTickSeconds.Equals(other.liquidMoveTickSeconds)
        && sandMoveTickSeconds.Equals(other.sandMoveTickSeconds)
        && this.creatureSpawners.Equals(other.creatureSpawners)
        && this.blockInstances.Equals(other.blockInstances)
        && this.blackholeInstances.Equals(other.blackholeInstances)
        && this.blockStreamInstances.Equals(other.blockStreamInstances);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is BlockGridManagerArgs && Equals((BlockGridManagerArgs) obj);
      }

      public static
        bool operator ==(BlockGridManagerArgs left, BlockGridManagerArgs right) =>
        left.Equals(right);

      public static
        bool operator !=(BlockGridManagerArgs left, BlockGridManagerArgs right) =>
        !left.Equals(right);
    }
  }
}

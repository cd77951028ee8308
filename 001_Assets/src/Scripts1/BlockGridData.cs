/*
 * Keeps a sparse map from integer grid points to blocks, converts between grid points and world
 * positions using 5-by-5 cells, and broadcasts each add or remove as a BlockGridChange through a
 * subject. addBlockToGrid and removeBlock are the only methods that change the map, and each
 * pushes its change after the map is updated, so subscribers that read the grid see the new state.
 * rngBlocks returns the entries in a shuffled order driven by the caller's Rng and hands the
 * advanced state back through the ref parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using static Code.Blocks.BlockGridData;
using static com.beltelor.TLPLib.Data.Rng;

namespace Code.Blocks {
  /// <summary>
  /// Pairs a grid point with the block stored there, as produced by blocksWithPosition.
  /// </summary>
  public struct MinecraftBlockWithPosition : IEquatable<MinecraftBlockWithPosition> {
    public readonly Point2D position;
    public readonly Block block;

    public MinecraftBlockWithPosition(Point2D position, Block block) {
      this.position = position;
      this.block = block;
    }

    public override string ToString() =>
      $"{nameof(MinecraftBlockWithPosition)}(position: {position}, block: {block})";

    /// <summary>
    /// Mixes the two field hashes with the multiplier 397, and treats a null block as hash 0.
    /// </summary>
    public override int GetHashCode() {
      var hash = 0;
      hash = hash * 397 ^ position.GetHashCode();
      hash = hash * 397 ^ (block == null ? 0 : block.GetHashCode());
      return hash;
    }

    public bool Equals(MinecraftBlockWithPosition other) =>
      position.Equals(other.position) && block.Equals(other.block);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      return obj is MinecraftBlockWithPosition && Equals((MinecraftBlockWithPosition) obj);
    }

    public static bool operator ==(MinecraftBlockWithPosition left, MinecraftBlockWithPosition right) => left.Equals(right);
    public static bool operator !=(MinecraftBlockWithPosition left, MinecraftBlockWithPosition right) => !left.Equals(right);
  }

  public class BlockGridData {
    public const float BLOCK_WIDTH = 5;
    public const float BLOCK_HEIGHT = 5;
    public static readonly Vector2 blockDimensions = new Vector2(BLOCK_WIDTH, BLOCK_HEIGHT);

    /// <summary>
    /// At most one block per point; the key is the grid coordinate, not the world position.
    /// </summary>
    readonly Dictionary<Point2D, Block> _blocks = new Dictionary<Point2D, Block>();

    /// <summary>
    /// Lazy projection, so each enumeration reads the dictionary's current contents.
    /// </summary>
    public IEnumerable<MinecraftBlockWithPosition> blocksWithPosition =>
      _blocks.Select(block => new MinecraftBlockWithPosition(block.Key, block.Value));

    public IEnumerable<Block> blocks => _blocks.Values;

    /// <summary>
    /// One event per successful add, or per removeBlock call, carrying the affected point and the
    /// kind of change.
    /// </summary>
    public struct BlockGridChange : IEquatable<BlockGridChange> {
      public readonly Point2D point;
      public readonly BlockGridChangeType changeType;

      public BlockGridChange(Point2D point, BlockGridChangeType changeType) {
        this.point = point;
        this.changeType = changeType;
      }

      public override string ToString() =>
        $"{nameof(BlockGridChange)}(point: {point}, changeType: {changeType})";

      public override int GetHashCode() {
        var hash = 0;
        hash = hash * 397 ^ point.GetHashCode();
        hash = hash * 397 ^ changeType.GetHashCode();
        return hash;
      }

      public bool Equals(BlockGridChange other) =>
        point.Equals(other.point) && changeType == other.changeType;

      public override bool Equals(object obj) {
        if (obj == null) return false;
        return obj is BlockGridChange && Equals((BlockGridChange) obj);
      }

      public static bool operator ==(BlockGridChange left, BlockGridChange right) => left.Equals(right);
      public static bool operator !=(BlockGridChange left, BlockGridChange right) => !left.Equals(right);
    }

    public enum BlockGridChangeType : byte {
      Added,
      Removed
    }

    /// <summary>
    /// Changes are pushed synchronously from the mutating methods; blockChanges exposes only the
    /// observable side.
    /// </summary>
    readonly Subject<BlockGridChange> _blockChanges = new Subject<BlockGridChange>();
    public com.beltelor.TLPLib.Reactive.IObservable<BlockGridChange> blockChanges => _blockChanges;

    public Option<Block> getBlock(Point2D point) => _blocks.get(point);

    /// Remove specified block from the grid.
    public void removeBlock(Point2D point) {
      _blocks.Remove(point);
      // Pushed even when no block was stored at the point, since the result of Remove is not
      // checked.
      _blockChanges.push(new BlockGridChange(point, BlockGridChangeType.Removed));
    }

    /// <summary>
    /// A ref parameter cannot be captured by a lambda, so the state is copied to a local, advanced
    /// once per entry inside the sort key, and then written back. ToList forces the sort before the
    /// write-back; with deferred OrderBy the caller would receive the state before any draws.
    /// </summary>
    public IEnumerable<KeyValuePair<Point2D, Block>> rngBlocks(ref Rng rng) {
      var localRng = rng;
      var ordered = _blocks.OrderBy(x => localRng.nextInt(ref localRng)).ToList();
      rng = localRng;
      return ordered;
    }

    public bool isPositionTaken(Point2D point) => _blocks.ContainsKey(point);

    /// This method outputs the world c coordinates of the given grid point
    public static Vector2 gridToWorldPos(Point2D point) => new Vector2(point.x * BLOCK_WIDTH, point.y * BLOCK_HEIGHT);

    /// This method computes the game world grid coordinates of the given Vector2 world coordinate.
    public static Point2D worldToGridPos(Vector2 vector) => new Point2D(
      Mathf.RoundToInt(vector.x / BLOCK_WIDTH),
      Mathf.RoundToInt(vector.y / BLOCK_HEIGHT)
    );

    /// Add the specified block to the grid
    public bool addBlockToGrid(Point2D point, Block block) {
      if (!isPositionTaken(point)) {
        _blocks[point] = block;
        // A grid point of (2, -1) maps to world position (10, -5).
        block.transform.position = gridToWorldPos(point);
        block.setOrderInLayer(point);
        // Pushed last, so subscribers see the block already stored and placed; an occupied point
        // returns false, leaves the existing block and pushes nothing.
        _blockChanges.push(new BlockGridChange(point, BlockGridChangeType.Added));
        return true;
      }
      else return false;
    }
  }
}

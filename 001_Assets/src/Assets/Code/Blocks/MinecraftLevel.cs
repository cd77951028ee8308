/*
 * A level that adds day cycle settings, optional references for tutorials, collectable items and
 * the finish, a flag for whether it can be saved, and a hidden list of block placements grouped by
 * block type. BlockPositions pairs one block type with its positions and defines value equality
 * and hashing for that pair.
 */
using System;
using Assets.Code;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class MinecraftLevel: Level {
    [SerializeField, NotNull]
    DayCycleBindings _dayCycleBindings;
    public DayCycleBindings dayCycleBindings => _dayCycleBindings;

    [SerializeField]
    UnityOptionBlockMiningTutorial _miningTutorial;
    public UnityOptionBlockMiningTutorial miningTutorial => _miningTutorial;
    
    [SerializeField]
    UnityOptionShopTutorialTrigger _shopTutorial;
    public UnityOptionShopTutorialTrigger shopTutorial => _shopTutorial;

    [SerializeField]
    UnityOptionItemsToCollect _itemsToCollect;
    public UnityOptionItemsToCollect itemsToCollect => _itemsToCollect;
    
    [SerializeField]
    UnityOptionMinecraftFinishBinding _finish;
    public UnityOptionMinecraftFinishBinding finish => _finish;

    /// <summary>
    /// Hidden in the inspector and defaulting to an empty array, so readers never get null when
    /// nothing is assigned.
    /// </summary>
    [SerializeField, NotNull, HideInInspector]
    BlockPositions[] _sceneBlocks = F.emptyArray <BlockPositions>();
    public BlockPositions[] sceneBlocks => _sceneBlocks;

    [SerializeField] bool _currentLevelIsSaveable;
    public bool currentLevelIsSaveable => _currentLevelIsSaveable;

    [Serializable]
    public struct BlockPositions : IEquatable<BlockPositions> {
      [SerializeField]
      BlockType _blockType;

      [SerializeField, NotNull, NonEmpty]
      Vector3[] _positions;

      public BlockPositions(BlockType _blockType, Vector3[] _positions) {
        this._blockType = _blockType;
        this._positions = _positions;
      }

      public override string ToString() =>
        $"BlockPositions(_blockType: {_blockType}, _positions: {_positions})";

      /// <summary>
      /// Starts at 0, so the first step leaves just the block type hash, which is then multiplied
      /// by 397 and xored with the array hash; unchecked lets the multiply wrap on overflow. Both
      /// parts null give 0.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (_blockType == null ? 0 : _blockType.GetHashCode());
          hashCode = (hashCode * 397) ^ (_positions == null ? 0 : _positions.GetHashCode());
          return hashCode;
        }
      }

      /// <summary>
      /// object.Equals compares arrays by reference, so two values with the same positions in
      /// different arrays are unequal; the hash matches this by using the array's own hash.
      /// </summary>
      public bool Equals(BlockPositions other) =>
        object.Equals(_blockType, other._blockType) && object.Equals(_positions, other._positions);

      /// <summary>
      /// Null, or any object that is not a BlockPositions, gives false.
      /// </summary>
      public override bool Equals(object obj) {
        if (obj == null) return false;
        return obj is BlockPositions && Equals((BlockPositions) obj);
      }

      public static bool operator ==(BlockPositions left, BlockPositions right) => left.Equals(right);
      public static bool operator !=(BlockPositions left, BlockPositions right) => !left.Equals(right);

      public BlockType blockType => _blockType;
      public Vector3[] positions => _positions;
    }
  }
}

/*
 * Holds an immutable snapshot of a saved level: block positions grouped by block type, creatures
 * grouped by type with an optional id and their positions, the day-cycle state and an optional
 * player position. rw builds a serializer by combining one reader-writer per field. Equality and
 * hashing use the same four fields.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using Code.Blocks;
using static Code.Blocks.Creature;
using static Code.Blocks.DayCycle;
using UnityEngine;
using static com.beltelor.TLPLib.Data.SerializedRW;

namespace Assets.Code.Screens.PlayUI.minecraft {
  public class SavedLevel : IEquatable<SavedLevel> {
    public readonly ImmutableArray<Tpl<BlockType, ImmutableArray<Point2D>>> blocks;
    public readonly ImmutableArray<Tpl<CreatureType, Option<Guid>, ImmutableArray<Vector3>>> creatures;
    public readonly State dayCycleState;
    public readonly Option<Vector3> playerPosition;

    /// <summary>
    /// The caller supplies the block-type serializer. The constructor lambda and the four getters
    /// must follow the same field order as the four serializers before them, which also sets the
    /// encoded layout.
    /// </summary>
    public static ISerializedRW<SavedLevel> rw(ISerializedRW<BlockType> blockTypeRW) => 
      and(
        immutableArray(tpl(blockTypeRW, immutableArray(Point2D.rw))),
        immutableArray(tpl(CreatureType_.rw, opt(guid), immutableArray(vector3))),
        State_.rw,
        opt(vector3),
        (_blocks, _creatures, _dayCycleState, _playerPosition) => new SavedLevel(_blocks, _creatures, _dayCycleState, _playerPosition),
        _ => _.blocks,
        _ => _.creatures,
        _ => _.dayCycleState,
        _ => _.playerPosition
      );

    public SavedLevel(
      ImmutableArray<Tpl<BlockType, ImmutableArray<Point2D>>> blocks,
      ImmutableArray<Tpl<CreatureType, Option<Guid>, ImmutableArray<Vector3>>> creatures,
      State dayCycleState,
      Option<Vector3> playerPosition
    ) {
      this.blocks = blocks;
      this.creatures = creatures;
      this.dayCycleState = dayCycleState;
      this.playerPosition = playerPosition;
    }

    public override string ToString() => 
      $"SavedLevel(blocks: {blocks}, creatures: {creatures}, dayCycleState: {dayCycleState}, playerPosition: {playerPosition})";

    /// <summary>
    /// Multiply-then-xor with 397 over each field in turn; unchecked lets the product wrap instead
    /// of throwing on overflow.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ blocks.GetHashCode();
        hashCode = (hashCode * 397) ^ creatures.GetHashCode();
        hashCode = (hashCode * 397) ^ dayCycleState.GetHashCode();
        hashCode = (hashCode * 397) ^ playerPosition.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(SavedLevel other) => 
      blocks.Equals(other.blocks) && creatures.Equals(other.creatures) && dayCycleState.Equals(other.dayCycleState) && 
      playerPosition.Equals(other.playerPosition);

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is SavedLevel && Equals((SavedLevel) obj);
    }

    /// <summary>
    /// The static object.Equals returns true for two nulls and false for one null, then calls the
    /// Equals(object) override.
    /// </summary>
    public static bool operator ==(SavedLevel left, SavedLevel right) => Equals(left, right);

    public static bool operator !=(SavedLevel left, SavedLevel right) => !Equals(left, right);
  }
}

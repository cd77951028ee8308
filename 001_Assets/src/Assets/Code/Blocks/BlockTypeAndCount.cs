/*
 * Pairs a block type with a count and compares by both. The placing tutorial reads only the type
 * from these pairs.
 */
using System;

namespace Code.Blocks {
  public struct BlockTypeAndCount : IEquatable<BlockTypeAndCount> {
    public readonly BlockType type;
    public readonly int count;

    public BlockTypeAndCount(BlockType type, int count) {
      this.type = type;
      this.count = count;
    }

    #region Equality

    public override string ToString() => 
      $"{nameof(BlockTypeAndCount)}({nameof(type)}: {type}, {nameof(count)}: {count})";

    /// <summary>
    /// A null type hashes as 0, and the count is mixed in with the 397 multiplier; overflow wraps
    /// inside unchecked.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var hashCode = (type != null ? type.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ count;
        return hashCode;
      }
    }
    /// <summary>
    /// Equality needs the same type object and the same count, so (T, 1) and (T, 2) differ.
    /// </summary>
    public bool Equals(BlockTypeAndCount other) => 
      type.Equals(other.type) && count == other.count;
    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is BlockTypeAndCount && Equals((BlockTypeAndCount) obj);
    }
    public static bool operator ==(BlockTypeAndCount left, BlockTypeAndCount right) => left.Equals(right);
    public static bool operator !=(BlockTypeAndCount left, BlockTypeAndCount right) => !left.Equals(right);

    #endregion
  }
}

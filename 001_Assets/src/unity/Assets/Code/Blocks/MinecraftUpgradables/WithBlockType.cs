/*
 * Pairs an arbitrary value with a `BlockType`, so a consumable's data can travel with the block it
 * belongs to. `withA` replaces the value while keeping the block type. Equality requires both
 * parts to match.
 */
using System;
using JetBrains.Annotations;

namespace Code.Blocks.MinecraftUpgradables { 
  [PublicAPI]
  public class WithBlockType<A> : IEquatable<WithBlockType<A>> {
    public readonly A a;
    public readonly BlockType blockType;

    /// <summary>
    /// Changes the payload type from A to B. `MinecraftUpgradeModels` uses this to swap a raw
    /// upgradable for its model.
    /// </summary>
    public WithBlockType<B> withA<B>(B a) => new WithBlockType<B>(a, blockType);

    public WithBlockType(A a, BlockType blockType) {
      this.a = a;
      this.blockType = blockType;
    }
    
    public override string ToString() => $"{nameof(WithBlockType<A>)}(a: {a}, blockType: {blockType})";

    public override int GetHashCode() {
      unchecked {
        int hashCode = 0;
        hashCode = (hashCode * 397) ^ (a != null ? a.GetHashCode() : 0);
        // For example, if `a` hashes to 5 and `blockType` to 7, the result is (5 × 397) ^ 7 = 1985
        // ^ 7 = 1990.
        hashCode = (hashCode * 397) ^ (blockType != null ? blockType.GetHashCode() : 0);
        return hashCode;
      }
    }

    public bool Equals(WithBlockType<A> other) => 
      a.Equals(other.a) && blockType.Equals(other.blockType);

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // This needs the exact generic instantiation; a `WithBlockType` with a different A never
      // compares equal.
      return obj is WithBlockType<A> && Equals((WithBlockType<A>) obj);
    }

    public static bool operator ==(WithBlockType<A> left, WithBlockType<A> right) => Equals(left, right);
    public static bool operator !=(WithBlockType<A> left, WithBlockType<A> right) => !Equals(left, right);
  }

  public static class WithBlockType {
    /// <summary>
    /// As a non-generic static method, this lets the compiler infer A from the argument.
    /// </summary>
    public static WithBlockType<A> a<A>(A a, BlockType blockType) => new WithBlockType<A>(a, blockType);
  }
}

/*
 * Immutable snapshot of one upgrade level: its index, its data and the price of the next level, if
 * any.
 */
using System;
using com.beltelor.TLPLib.Functional;

namespace Code.Blocks {
  public class UpgradableLevel<Data> : IEquatable<UpgradableLevel<Data>> {
    public ushort levelIndex { get; }
    public Data data { get; }
    /// <summary>
    /// None means there is no further level to buy.
    /// </summary>
    public Option<int> nextLevelPrice { get; }

    public UpgradableLevel(
      ushort levelIndex,
      Data data,
      Option<int> nextLevelPrice
    ) {
      this.levelIndex = levelIndex;
      this.data = data;
      this.nextLevelPrice = nextLevelPrice;
    }

    public override string ToString() => 
      $"UpgradableLevel(levelIndex: {levelIndex}, data: {data}, nextLevelPrice: {nextLevelPrice})";

    /// <summary>
    /// Combines the fields with the 397 multiplier, and unchecked lets the product wrap instead of
    /// throwing.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        int hashCode = 0;
        hashCode = (hashCode * 397) ^ levelIndex.GetHashCode();
        hashCode = (hashCode * 397) ^ (data == null ? 0 : data.GetHashCode());
        hashCode = (hashCode * 397) ^ nextLevelPrice.GetHashCode();
        return hashCode;
      }
    }

    /// <summary>
    /// Two levels are equal only when index, data and next price all match.
    /// </summary>
    public bool Equals(UpgradableLevel<Data> other) =>
      levelIndex == other.levelIndex && data.Equals(other.data) &&
      nextLevelPrice.Equals(other.nextLevelPrice);
    
    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is UpgradableLevel<Data> && Equals((UpgradableLevel<Data>) obj);
    }

    /// <summary>
    /// These go through the static object.Equals, which handles null and same-reference operands
    /// before calling the override.
    /// </summary>
    public static bool operator ==(UpgradableLevel<Data> left, UpgradableLevel<Data> right) => Equals(left, right);
    public static bool operator !=(UpgradableLevel<Data> left, UpgradableLevel<Data> right) => !Equals(left, right);
  }
}

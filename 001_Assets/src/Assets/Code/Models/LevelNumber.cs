/*
 * Defines small value types for race results and level indexing. FinishData pairs a place with a
 * winner flag. LevelId (zero based) and LevelNumber (one based) each wrap an int and convert into
 * each other implicitly by adding or subtracting one. All three compare by field values, and the
 * id and the number hash to their raw value.
 */
using System;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Models {
  public struct FinishData : IEquatable<FinishData> {
    public readonly uint place;
    public readonly bool isWinner;

    public FinishData(uint place, bool isWinner) {
      this.place = place;
      this.isWinner = isWinner;
    }

    public override string ToString() { return $"FinishData(place: {place}, isWinner: {isWinner})"; }

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // For place 2 the running hash becomes 0*397 ^ 2 = 2; the next step gives 2*397 = 794, XOR
        // the bool hash, which is 795 for a winner.
        hashCode = (hashCode * 397) ^ (int) place;
        hashCode = (hashCode * 397) ^ isWinner.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(FinishData other) {
      return place == other.place && isWinner.Equals(other.isWinner);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is FinishData && Equals((FinishData) obj);
    }

    public static bool operator ==(FinishData left, FinishData right) { return left.Equals(right); }

    public static bool operator !=(FinishData left, FinishData right) { return !left.Equals(right); }
  }

  // zero based level ID
  public struct LevelId : IEquatable<LevelId> {
    public readonly int value;

    public bool Equals(LevelId other) { return value == other.value; }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      var c = obj;
      // A boxed LevelNumber holding the same int is not equal, because the type test fails.
      return c is LevelId pl && Equals(pl);
    }

    /// <summary>
    /// LevelId(3) and LevelNumber(3) have the same hash but never compare equal.
    /// </summary>
    public override int GetHashCode() { return value; }

    public static bool operator ==(LevelId left, LevelId right) { return left.Equals(right); }

    public static bool operator !=(LevelId left, LevelId right) { return !left.Equals(right); }

    public LevelId(int value) { this.value = value; }

    public override string ToString() => $"{nameof(LevelId)}({value})";

    /// <summary>
    /// LevelId(0) becomes LevelNumber(1), and converting back subtracts one, so a round trip keeps
    /// the value.
    /// </summary>
    public static implicit operator LevelNumber(LevelId ln) => new LevelNumber(ln.value + 1);
  }

  // 1 based level number
  public struct LevelNumber : IEquatable<LevelNumber> {
    public readonly int value;

    public bool Equals(LevelNumber other) { return value == other.value; }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      var c = obj;
      return c is LevelNumber pl && Equals(pl);
    }

    public override int GetHashCode() { return value; }

    public static bool operator ==(LevelNumber left, LevelNumber right) { return left.Equals(right); }

    public static bool operator !=(LevelNumber left, LevelNumber right) { return !left.Equals(right); }

    public LevelNumber(int value) { this.value = value; }

    /// <summary>
    /// Returns a new number one higher and leaves the current value unchanged.
    /// </summary>
    public LevelNumber next => new LevelNumber(value + 1);

    public override string ToString() => $"{nameof(LevelNumber)}({value})";

    public static implicit operator LevelId(LevelNumber ln) => new LevelId(ln.value - 1);
  }
}

/*
 * Wraps a single bool in its own named type so the next-world unlocking setting travels as a
 * distinct type rather than a bare flag; ToString, equality and hashing all follow the wrapped
 * bool.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine.Serialization;

namespace Assets.Code.GameType {
  public struct UnlockNextWorldUponFinishingLastLevelOfCurrentWorld : IEquatable<UnlockNextWorldUponFinishingLastLevelOfCurrentWorld> {
    public readonly bool value;
    public UnlockNextWorldUponFinishingLastLevelOfCurrentWorld(bool value) { this.value = value; }

    public override string ToString() =>
      "UnlockNextWorldUponFinishingLastLevelOfCurrentWorld(value: " + value + ")";

    public override int GetHashCode() {
      unchecked {
        // Starting at zero makes the multiply a no-op: (0 * 397) ^ h is just h, so true hashes to
        // 1 and false to 0.
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ value.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(UnlockNextWorldUponFinishingLastLevelOfCurrentWorld other) => value.Equals(other.value);

    public override bool Equals(object obj) {
      // Null and other types give false; a boxed value of this type is compared by its bool.
      if (ReferenceEquals(null, obj)) return false;
      return obj is UnlockNextWorldUponFinishingLastLevelOfCurrentWorld && Equals((UnlockNextWorldUponFinishingLastLevelOfCurrentWorld) obj);
    }

    public static bool operator ==(UnlockNextWorldUponFinishingLastLevelOfCurrentWorld left, UnlockNextWorldUponFinishingLastLevelOfCurrentWorld right) => left.Equals(right);
    public static bool operator !=(UnlockNextWorldUponFinishingLastLevelOfCurrentWorld left, UnlockNextWorldUponFinishingLastLevelOfCurrentWorld right) => !left.Equals(right);
  }
}

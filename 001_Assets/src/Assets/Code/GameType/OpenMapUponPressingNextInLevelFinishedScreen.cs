/*
 * Wraps a single bool in its own named type so this level-finished-screen setting can't be swapped
 * with other bool flags; ToString, equality and hashing all follow the wrapped bool.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine.Serialization;

namespace Assets.Code.GameType {
  public struct OpenMapUponPressingNextInLevelFinishedScreen : IEquatable<OpenMapUponPressingNextInLevelFinishedScreen> {
    public readonly bool value;
    public OpenMapUponPressingNextInLevelFinishedScreen(bool value) { this.value = value; }

    public override string ToString() =>
      "OpenMapUponPressingNextInLevelFinishedScreen(value: " + value + ")";

    public override int GetHashCode() {
      unchecked {
        // Starting from zero, 0 * 397 is 0, so the result equals value.GetHashCode(): 1 for true
        // and 0 for false.
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ value.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(OpenMapUponPressingNextInLevelFinishedScreen other) => value.Equals(other.value);

    public override bool Equals(object obj) {
      // A null or differently typed object is unequal; a boxed value of this type is unboxed and
      // compared by its bool.
      if (ReferenceEquals(null, obj)) return false;
      return obj is OpenMapUponPressingNextInLevelFinishedScreen && Equals((OpenMapUponPressingNextInLevelFinishedScreen) obj);
    }

    public static bool operator ==(OpenMapUponPressingNextInLevelFinishedScreen left, OpenMapUponPressingNextInLevelFinishedScreen right) => left.Equals(right);
    public static bool operator !=(OpenMapUponPressingNextInLevelFinishedScreen left, OpenMapUponPressingNextInLevelFinishedScreen right) => !left.Equals(right);
  }
}

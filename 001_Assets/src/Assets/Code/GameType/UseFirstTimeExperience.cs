/*
 * Named bool wrapper for the first-time-experience setting returned by the game-type data classes;
 * equality and hashing follow the bool, and ToString gives e.g. UseFirstTimeExperience(value:
 * True).
 */
using System;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine.Serialization;

namespace Assets.Code.GameType {
  public struct UseFirstTimeExperience : IEquatable<UseFirstTimeExperience> {
    public readonly bool value;
    public UseFirstTimeExperience(bool value) { this.value = value; }

    public override string ToString() =>
      "UseFirstTimeExperience(value: " + value + ")";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // With a zero seed the hash equals the bool's own hash, 1 for true and 0 for false.
        hashCode = (hashCode * 397) ^ value.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(UseFirstTimeExperience other) => value.Equals(other.value);

    public override bool Equals(object obj) {
      // Null or any other type compares unequal.
      if (ReferenceEquals(null, obj)) return false;
      return obj is UseFirstTimeExperience && Equals((UseFirstTimeExperience) obj);
    }

    public static bool operator ==(UseFirstTimeExperience left, UseFirstTimeExperience right) => left.Equals(right);
    public static bool operator !=(UseFirstTimeExperience left, UseFirstTimeExperience right) => !left.Equals(right);
  }
}

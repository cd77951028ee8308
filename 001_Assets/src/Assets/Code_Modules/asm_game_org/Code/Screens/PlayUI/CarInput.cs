/*
 * Holds one frame of driving input, a drive mode plus a tilt value, as an immutable value.
 * Equality compares both fields, and the hash mixes them the same way.
 */
using System;

namespace Assets.Code.Screens.PlayUI {
  public readonly struct CarInput : IEquatable<CarInput> {
    public readonly BaseCar.DriveMode driveMode;
    public readonly float tilt;

    public CarInput(BaseCar.DriveMode driveMode, float tilt) {
      this.driveMode = driveMode;
      this.tilt = tilt;
    }

    public override string ToString() => $"CarInput(driveMode: {driveMode}, tilt: {tilt})";

    public override int GetHashCode() {
      // Multiplying by 397 can overflow, and unchecked lets it wrap instead of throwing.
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ driveMode.GetHashCode();
        hashCode = (hashCode * 397) ^ tilt.GetHashCode();
        return hashCode;
      }
    }

    /// <summary>
    /// float.Equals treats NaN as equal to NaN, unlike ==, so two NaN tilts still compare equal
    /// here.
    /// </summary>
    public bool Equals(CarInput other) => driveMode.Equals(other.driveMode) && tilt.Equals(other.tilt);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      // Null and boxed values of any other type give false.
      return obj is CarInput && Equals((CarInput) obj);
    }

    public static bool operator ==(CarInput left, CarInput right) => left.Equals(right);
    public static bool operator !=(CarInput left, CarInput right) => !left.Equals(right);
  }
}

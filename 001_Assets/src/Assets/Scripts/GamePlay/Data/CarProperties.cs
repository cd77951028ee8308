/*
 * Holds a car's max speed, tire friction, forward and backward acceleration and tilt settings as a
 * read-only value with value equality. Two instances are equal only when every field is equal, and
 * the hash mixes the same fields, so equal values get equal hashes when used as keys. The nested
 * Tilt follows the same pattern, and its hash and equality feed into the outer struct's.
 */
using System;

namespace Assets.Code {
  public struct CarProperties : IEquatable<CarProperties> {
    public readonly float maxSpeed, tireFriction;
    public readonly Car.CarAcceleration forwardAcceleration, backwardAcceleration;
    public readonly Tilt tilt;

    public CarProperties(
      float maxSpeed, float tireFriction, Car.CarAcceleration forwardAcceleration, Car.CarAcceleration backwardAcceleration, Tilt tilt
    ) {
      this.maxSpeed = maxSpeed;
      this.tireFriction = tireFriction;
      this.forwardAcceleration = forwardAcceleration;
      this.backwardAcceleration = backwardAcceleration;
      this.tilt = tilt;
    }

    public override string ToString() =>
      $"CarProperties(maxSpeed: {maxSpeed}, tireFriction: {tireFriction}, forwardAcceleration: {forwardAcceleration}, backwardAcceleration: {backwardAcceleration}, tilt: {tilt})";

    public override int GetHashCode() {
      unchecked {
        var hash = 0;
        // Multiplying by 397 before each XOR makes field order matter, so swapping two field
        // values usually changes the hash; unchecked lets the multiplication wrap instead of
        // throwing on overflow.
        hash = (hash * 397) ^ maxSpeed.GetHashCode();
        hash = (hash * 397) ^ tireFriction.GetHashCode();
        hash = (hash * 397) ^ forwardAcceleration.GetHashCode();
        hash = (hash * 397) ^ backwardAcceleration.GetHashCode();
        hash = (hash * 397) ^ tilt.GetHashCode();
        return hash;
      }
    }

    /// <summary>
    /// float.Equals counts NaN as equal to NaN, unlike ==, so a NaN field still compares equal to
    /// itself.
    /// </summary>
    public bool Equals(CarProperties other) =>
      maxSpeed.Equals(other.maxSpeed) &&
      tireFriction.Equals(other.tireFriction) &&
      forwardAcceleration.Equals(other.forwardAcceleration) &&
      backwardAcceleration.Equals(other.backwardAcceleration) &&
      tilt.Equals(other.tilt);

    /// <summary>
    /// Null or a boxed value of another type gives false rather than a failed cast.
    /// </summary>
    public override bool Equals(object obj) => obj is CarProperties && Equals((CarProperties) obj);

    /// <summary>
    /// The operators go through Equals, so they share its NaN handling.
    /// </summary>
    public static bool operator ==(CarProperties left, CarProperties right) => left.Equals(right);
    public static bool operator !=(CarProperties left, CarProperties right) => !left.Equals(right);

    public struct Tilt : IEquatable<Tilt> {
      public readonly float tiltSpeed, tiltStrength;

      public Tilt(float tiltSpeed, float tiltStrength) {
        this.tiltSpeed = tiltSpeed;
        this.tiltStrength = tiltStrength;
      }

      public override string ToString() =>
        $"Tilt(tiltSpeed: {tiltSpeed}, tiltStrength: {tiltStrength})";

      public override int GetHashCode() {
        unchecked {
          var hash = 0;
          hash = (hash * 397) ^ tiltSpeed.GetHashCode();
          hash = (hash * 397) ^ tiltStrength.GetHashCode();
          return hash;
        }
      }

      public bool Equals(Tilt other) =>
        tiltSpeed.Equals(other.tiltSpeed) && tiltStrength.Equals(other.tiltStrength);

      public override bool Equals(object obj) => obj is Tilt && Equals((Tilt) obj);

      public static bool operator ==(Tilt left, Tilt right) => left.Equals(right);
      public static bool operator !=(Tilt left, Tilt right) => !left.Equals(right);
    }
  }
}

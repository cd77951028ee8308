/*
 * Groups, per car part type, the sets of part models that can be fitted as wheels, accessories and
 * bodies, together with the accessory slots. isCustomizable tells whether any part type offers a
 * choice. Equality, hashing and ToString are built field by field over the four members.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.Customizable;

namespace Assets.Code.Models
{
  public class FittingPartsData : IEquatable<FittingPartsData>
  {
    public readonly IDictionary<CarPartType, ImmutableHashSet<CarPartModel<WheelPartBinding>>> wheels;

    public readonly IDictionary<CarPartType, ImmutableHashSet<CarPartModel<AccessoryPartBinding>>> accessories;

    public readonly IDictionary<CarPartType, ImmutableHashSet<CarPartModel<BodyPartBinding>>> bodies;

    public readonly CarSlots accessorySlots;

    /// <summary>
    /// True when some part type in any of the three maps has at least two candidate models. One
    /// accessory type with two models is enough, while maps with only single models, or empty maps,
    /// give false.
    /// </summary>
    public bool isCustomizable { get { return
      wheels.Any(a => a.Value.Count > 1) ||
      accessories.Any(a => a.Value.Count > 1) ||
      bodies.Any(a => a.Value.Count > 1);
    }}

    public FittingPartsData(
      IDictionary<CarPartType, ImmutableHashSet<CarPartModel<WheelPartBinding>>> wheels,
      IDictionary<CarPartType, ImmutableHashSet<CarPartModel<AccessoryPartBinding>>> accessories,
      IDictionary<CarPartType, ImmutableHashSet<CarPartModel<BodyPartBinding>>> bodies,
      CarSlots accessorySlots)
    {
      this.wheels = wheels;
      this.accessories = accessories;
      this.bodies = bodies;
      this.accessorySlots = accessorySlots;
    }
    public override string ToString() => "FittingPartsData(wheels: " + wheels + ", accessories: " + accessories + ", bodies: " + bodies + ", accessorySlots: " + accessorySlots + ")";
    public override int GetHashCode()
    {
      unchecked {
        var hashCode = 0;
        // Each step multiplies the running hash by 397 before mixing in the next field, so field
        // order affects the result; a null field adds 0.
        hashCode = (hashCode * 397) ^ (wheels == null ? 0 : wheels.GetHashCode());
        hashCode = (hashCode * 397) ^ (accessories == null ? 0 : accessories.GetHashCode());
        hashCode = (hashCode * 397) ^ (bodies == null ? 0 : bodies.GetHashCode());
        hashCode = (hashCode * 397) ^ (accessorySlots == null ? 0 : accessorySlots.GetHashCode());
        return hashCode;
      }
    }
    public bool Equals(FittingPartsData other)
    {
      // Delegates to each field's own Equals, so how two dictionaries compare depends on their
      // implementation.
      return wheels.Equals(other.wheels) && accessories.Equals(other.accessories) && bodies.Equals(other.bodies) && accessorySlots.Equals(other.accessorySlots);
    }
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is FittingPartsData && Equals((FittingPartsData) obj);
    }
    public static bool operator ==(FittingPartsData left, FittingPartsData right) {
      return Equals(left, right);
    }
    public static bool operator !=(FittingPartsData left, FittingPartsData right) {
      return !Equals(left, right);
    }
  }
}

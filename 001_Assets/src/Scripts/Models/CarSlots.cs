/*
 * Wraps an immutable list of part slots, finds a slot that accepts a given part type, and defines
 * equality through that list.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Cars.Customizable;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Models {
  public class CarSlots : IEquatable<CarSlots> {
    public readonly ImmutableList<CarPartSlot> slots;
    /// <summary>
    /// Gives a slot whose canFit accepts the type, or an empty Option when none does.
    /// </summary>
    public Option<CarPartSlot> getSlotForType(CarPartType type) => slots.find(s => s.canFit(type));

    public CarSlots(ImmutableList<CarPartSlot> slots)
    {
      this.slots = slots;
    }

    public override string ToString() => "CarSlots(slots: " + slots + ")";
    public override int GetHashCode()
    {
      unchecked {
        var hashCode = 0;
        // Starting from 0, the multiply has no effect, so the hash equals the list's own hash
        // code.
        hashCode = (hashCode * 397) ^ (slots == null ? 0 : slots.GetHashCode());
        return hashCode;
      }
    }
    public bool Equals(CarSlots other)
    {
      return slots.Equals(other.slots);
    }
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is CarSlots && Equals((CarSlots) obj);
    }
    public static bool operator ==(CarSlots left, CarSlots right) {
      // The static object.Equals gives true for two nulls and false for one null before calling
      // the overridden Equals.
      return Equals(left, right);
    }
    public static bool operator !=(CarSlots left, CarSlots right) {
      return !Equals(left, right);
    }
  }
}

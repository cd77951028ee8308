/*
 * Holds a subscription countdown Duration and a flag that selects text variant A of the pitch. It
 * has field-by-field equality, matching == and != operators, and the shared 397 hash pattern.
 */
using System;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.Configuration {
  public struct SubscriptionData : IEquatable<SubscriptionData> {
    public readonly Duration countdownTime;
    public readonly bool pitchTextVariantIsA;

    public SubscriptionData(Duration countdownTime, bool pitchTextVariantIsA) {
      this.countdownTime = countdownTime;
      this.pitchTextVariantIsA = pitchTextVariantIsA;
    }

    public override string ToString() => $"{nameof(SubscriptionData)}({nameof(countdownTime)}: {countdownTime}, {nameof(pitchTextVariantIsA)}: {pitchTextVariantIsA})";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ countdownTime.GetHashCode();
        // The countdown's hash is multiplied by 397 before the flag's hash (1 or 0) is XORed in.
        // Two settings that differ only in the flag therefore differ in the lowest bit of their
        // hash.
        hashCode = (hashCode * 397) ^ pitchTextVariantIsA.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(SubscriptionData other) {
      return countdownTime.Equals(other.countdownTime) && pitchTextVariantIsA.Equals(other.pitchTextVariantIsA);
    }

    public override bool Equals(object obj) {
      if (obj is null) return false;
      return obj is SubscriptionData data && Equals(data);
    }

    public static bool operator ==(SubscriptionData left, SubscriptionData right) {
      return left.Equals(right);
    }

    public static bool operator !=(SubscriptionData left, SubscriptionData right) {
      return !left.Equals(right);
    }
  }
}

/*
 * Wraps a single Duration, the delay before a rate-us prompt, as a value type whose equality and
 * hash both come from that Duration.
 */
using System;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.Configuration {
  public struct RateUsData : IEquatable<RateUsData> {
    public readonly Duration delayTime;

    public RateUsData(Duration delayTime) {
      this.delayTime = delayTime;
    }

    public override string ToString() => $"{nameof(RateUsData)}({nameof(delayTime)}: {delayTime})";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // With a zero seed the multiply contributes nothing, so the result is exactly delayTime's
        // hash, and equal delays give equal hashes.
        hashCode = (hashCode * 397) ^ delayTime.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(RateUsData other) {
      return delayTime.Equals(other.delayTime);
    }

    public override bool Equals(object obj) {
      if (obj is null) return false;
      return obj is RateUsData data && Equals(data);
    }

    public static bool operator ==(RateUsData left, RateUsData right) {
      return left.Equals(right);
    }

    public static bool operator !=(RateUsData left, RateUsData right) {
      return !left.Equals(right);
    }
  }
}

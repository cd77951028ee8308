/*
 * Holds two level-load counts, used to start the config system and the ads system, as a value
 * type. It has field-by-field equality, matching operators and the multiply-by-397-then-XOR hash.
 */
using System;

namespace Assets.Code.Configuration {
  public struct InitGameSettings : IEquatable<InitGameSettings> {
    public readonly uint initTLPConfigAtNthLevelLoad;
    public readonly uint initTLPAdsAtNthLevelLoad;

    public InitGameSettings(uint initTLPConfigAtNthLevelLoad, uint initTLPAdsAtNthLevelLoad) {
      this.initTLPConfigAtNthLevelLoad = initTLPConfigAtNthLevelLoad;
      this.initTLPAdsAtNthLevelLoad = initTLPAdsAtNthLevelLoad;
    }

    public override string ToString() => $"{nameof(InitGameSettings)}({nameof(initTLPConfigAtNthLevelLoad)}: {initTLPConfigAtNthLevelLoad}, {nameof(initTLPAdsAtNthLevelLoad)}: {initTLPAdsAtNthLevelLoad})";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // Worked example with 3 and 5: the hash goes from 0 to 3, then 3 * 397 = 1191, and 1191 ^
        // 5 = 1186. Inside unchecked, the uint casts wrap values above int.MaxValue to negatives
        // rather than throwing.
        hashCode = (hashCode * 397) ^ (int) initTLPConfigAtNthLevelLoad;
        hashCode = (hashCode * 397) ^ (int) initTLPAdsAtNthLevelLoad;
        return hashCode;
      }
    }

    public bool Equals(InitGameSettings other) {
      return initTLPConfigAtNthLevelLoad == other.initTLPConfigAtNthLevelLoad && initTLPAdsAtNthLevelLoad == other.initTLPAdsAtNthLevelLoad;
    }

    public override bool Equals(object obj) {
      if (obj is null) return false;
      return obj is InitGameSettings settings && Equals(settings);
    }

    public static bool operator ==(InitGameSettings left, InitGameSettings right) {
      return left.Equals(right);
    }

    public static bool operator !=(InitGameSettings left, InitGameSettings right) {
      return !left.Equals(right);
    }
  }
}

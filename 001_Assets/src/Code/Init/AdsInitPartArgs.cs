/*
 * Bundles the inputs shared by the ad setup code into one immutable value. It provides
 * field-by-field equality, hashing and a ToString that lists every field.
 */
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Init {
  /** Object with all commonly needed ad init params **/
  public class AdsInitPartArgs : System.IEquatable<AdsInitPartArgs> {
    public readonly OfferwallButtonPositions offerwall;
    public readonly AdsSubsystem subsystem;
    public readonly LORVARELAnalytics analytics;
    public readonly GameConfigCommon gameConfig;
    public readonly IRxVal<bool> adsDisabled;
    public readonly Option<GreedyGamePromotion.Init> ggPromotion;

    public AdsInitPartArgs(
      OfferwallButtonPositions offerwall, AdsSubsystem subsystem, LORVARELAnalytics analytics,
      GameConfigCommon gameConfig, IRxVal<bool> adsDisabled, Option<GreedyGamePromotion.Init> ggPromotion
    ) {
      this.offerwall = offerwall;
      this.subsystem = subsystem;
      this.analytics = analytics;
      this.gameConfig = gameConfig;
      this.adsDisabled = adsDisabled;
      this.ggPromotion = ggPromotion;
    }

    public override string ToString() =>
      $"AdsInitPartArgs(offerwall: {offerwall}, subsystem: {subsystem}, analytics: {analytics}, gameConfig: {gameConfig}, adsDisabled: {adsDisabled}, ggPromotion: {ggPromotion})";


    /// <summary>
    /// Field hashes are combined with the multiplier 397 in unchecked arithmetic, so overflow wraps
    /// around instead of throwing. Null reference fields add 0.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        int hashCode = 0;
        hashCode = (hashCode * 397) ^ (offerwall != null ? offerwall.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (subsystem != null ? subsystem.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (analytics != null ? analytics.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ gameConfig.GetHashCode();
        hashCode = (hashCode * 397) ^ (adsDisabled != null ? adsDisabled.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ ggPromotion.GetHashCode();
        return hashCode;
      }
    }

    /// <summary>
    /// Two instances are equal only when all six fields are equal by their own Equals.
    /// </summary>
    public bool Equals(AdsInitPartArgs other) =>
      offerwall.Equals(other.offerwall) &&
      subsystem.Equals(other.subsystem) &&
      analytics.Equals(other.analytics) &&
      gameConfig.Equals(other.gameConfig) &&
      adsDisabled.Equals(other.adsDisabled) &&
      ggPromotion.Equals(other.ggPromotion);

    /// <summary>
    /// Null gives false, the same reference gives true, and any other type gives false, all before
    /// the typed comparison runs.
    /// </summary>
    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is AdsInitPartArgs && Equals((AdsInitPartArgs) obj);
    }

    /// <summary>
    /// Uses the static object.Equals, which counts two nulls as equal and a single null as unequal
    /// before it calls the overridden Equals.
    /// </summary>
    public static bool operator ==(AdsInitPartArgs left, AdsInitPartArgs right) =>
      Equals(left, right);

    public static bool operator !=(AdsInitPartArgs left, AdsInitPartArgs right) =>
      !Equals(left, right);
  }
}

/*
 * Holds the game-wide settings read from a configuration tree, together with the parsers that
 * build them. The root parser reads each section by key and hands nested sections to the section
 * parsers below. It then assembles one immutable GameConfigCommon. Screen names, ban modes and A/B
 * test capability names are matched against fixed strings. The value structs define field-by-field
 * equality and a hash built with a 397 multiplier. Parsers refer to each other only inside
 * lambdas, so the textual order of the static fields does not affect initialisation.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using UnityEngine;
using Assets.Code.GameType;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.unity_serialization;

namespace Assets.Code.Configuration {
  /// <summary>
  /// Root of the common settings: every field is readonly and set once by the constructor, which
  /// parser calls with the values it reads from the config.
  /// </summary>
  public struct GameConfigCommon : IEquatable<GameConfigCommon> {
    public const int version = 1;
    public static readonly CfgSubVer subversion = new CfgSubVer(3);

    public readonly RateUsData rateUs;
    public readonly SubscriptionData subscriptionData;
    public readonly GeneralGameSettings general;
    public readonly InitGameSettings init;
    public readonly int targetFPS;
    public readonly AnalyticsData analytics;
    public readonly bool rewardedAdRequiredToWinCar;

    public readonly bool useAccelerometerToMoveSubscriptionKey;
    public readonly bool subscriptionUIEnabled;

    /// <summary>
    /// Both Option fields are read in parser through Config.opt rather than through the required
    /// getters used for the other fields.
    /// </summary>
    public readonly Option<UnlockNextWorldUponFinishingLastLevelOfCurrentWorld>
      unlockNextWorldUponFinishingLastLevelOfCurrentWorld;

    public readonly Option<WorldsDisplayMode> worldsDisplayMode;

    public GameConfigCommon(
      RateUsData rateUs,
      SubscriptionData subscriptionData,
      GeneralGameSettings general, InitGameSettings init, int targetFPS,
      AnalyticsData analytics,
      bool rewardedAdRequiredToWinCar,
      bool useAccelerometerToMoveSubscriptionKey,
      bool subscriptionUIEnabled,
      Option<UnlockNextWorldUponFinishingLastLevelOfCurrentWorld>
        unlockNextWorldUponFinishingLastLevelOfCurrentWorld,
      Option<WorldsDisplayMode> worldsDisplayMode
    ) {
      this.rateUs = rateUs;
      this.subscriptionData = subscriptionData;
      this.general = general;
      this.init = init;
      this.targetFPS = targetFPS;
      this.analytics = analytics;
      this.rewardedAdRequiredToWinCar = rewardedAdRequiredToWinCar;
      this.useAccelerometerToMoveSubscriptionKey = useAccelerometerToMoveSubscriptionKey;
      this.subscriptionUIEnabled = subscriptionUIEnabled;
      this.unlockNextWorldUponFinishingLastLevelOfCurrentWorld =
        unlockNextWorldUponFinishingLastLevelOfCurrentWorld;
      this.worldsDisplayMode = worldsDisplayMode;
    }

    public override string ToString() {
      return
        $"GameConfigCommon(rateUs: {rateUs}, subscriptionData: {subscriptionData}, " +
        $"general: {general}, init: {init}, targetFPS: {targetFPS}, " +
        $"analytics: {analytics}, rewardedAdRequiredToWinCar: {rewardedAdRequiredToWinCar}, " +
        $"useAccelerometerToMoveSubscriptionKey: {useAccelerometerToMoveSubscriptionKey}, " +
        $"subscriptionUIEnabled: {subscriptionUIEnabled}, " +
        $"unlockNextWorldUponFinishingLastLevelOfCurrentWorld: {unlockNextWorldUponFinishingLastLevelOfCurrentWorld}, " +
        $"worldsDisplayMode: {worldsDisplayMode})";
    }

    /// <summary>
    /// Folds each field in declaration order: the running value is multiplied by 397, then the
    /// field's hash is XORed in. Unchecked lets the multiply wrap instead of throwing
    /// OverflowException. A new field has to be added here, in Equals and in ToString together.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ rateUs.GetHashCode();
        hashCode = (hashCode * 397) ^ subscriptionData.GetHashCode();
        hashCode = (hashCode * 397) ^ general.GetHashCode();
        hashCode = (hashCode * 397) ^ init.GetHashCode();
        hashCode = (hashCode * 397) ^ targetFPS;
        hashCode = (hashCode * 397) ^ analytics.GetHashCode();
        hashCode = (hashCode * 397) ^ rewardedAdRequiredToWinCar.GetHashCode();
        hashCode = (hashCode * 397) ^ useAccelerometerToMoveSubscriptionKey.GetHashCode();
        hashCode = (hashCode * 397) ^ subscriptionUIEnabled.GetHashCode();
        hashCode = (hashCode * 397) ^ unlockNextWorldUponFinishingLastLevelOfCurrentWorld.GetHashCode();
        hashCode = (hashCode * 397) ^ worldsDisplayMode.GetHashCode();
        return hashCode;
      }
    }

    /// <summary>
    /// Compares every field with &amp;&amp; in the same order the hash uses, stopping at the first
    /// mismatch; the Option fields rely on their own Equals.
    /// </summary>
    public bool Equals(GameConfigCommon other) {
      return
        rateUs.Equals(other.rateUs) &&
        subscriptionData.Equals(other.subscriptionData) &&
        general.Equals(other.general) &&
        init.Equals(other.init) &&
        targetFPS == other.targetFPS &&
        analytics.Equals(other.analytics) &&
        rewardedAdRequiredToWinCar.Equals(other.rewardedAdRequiredToWinCar) &&
        useAccelerometerToMoveSubscriptionKey.Equals(other.useAccelerometerToMoveSubscriptionKey) &&
        subscriptionUIEnabled.Equals(other.subscriptionUIEnabled) &&
        unlockNextWorldUponFinishingLastLevelOfCurrentWorld.Equals(other.unlockNextWorldUponFinishingLastLevelOfCurrentWorld) &&
        worldsDisplayMode.Equals(other.worldsDisplayMode);
    }

    /// <summary>
    /// Returns false for null and for any boxed value of another type before unboxing, so the cast
    /// cannot throw.
    /// </summary>
    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is GameConfigCommon && Equals((GameConfigCommon) obj);
    }

    /// <summary>
    /// Both operators delegate to the typed Equals, so comparing two values does not box them.
    /// </summary>
    public static bool operator ==(GameConfigCommon left, GameConfigCommon right) {
      return left.Equals(right);
    }

    public static bool operator !=(GameConfigCommon left, GameConfigCommon right) {
      return !left.Equals(right);
    }

    #region Configuration

    /// <summary>
    /// Takes the string unchanged via idParser, and flatMap then turns it into a ScreensEnum with
    /// parseScreensEnum.
    /// </summary>
    public static readonly Config.Parser<string, ScreensEnum> screensKeyParser =
      Config.idParser<string>().flatMap((_, s) => s.parseScreensEnum());

    /// <summary>
    /// Requires a string via stringParser first, then runs it through screensKeyParser.
    /// generalGameSettingsParser uses it for the banner screen list and the offerwall dictionary
    /// keys.
    /// </summary>
    public static readonly Config.Parser<object, ScreensEnum> screensParser =
      Config.stringParser.flatMapParser(screensKeyParser);

    /// <summary>
    /// delay-time is read as a float number of seconds and converted with Duration.fromSeconds; for
    /// example 30.5 becomes a 30.5 second delay.
    /// </summary>
    public static readonly Config.Parser<object, RateUsData> rateUsParser =
      Config.configParser.flatMapTry(
        (path, cfg) => new RateUsData(
          Duration.fromSeconds(cfg.getFloat("delay-time"))
        )
      );

    /// <summary>
    /// countdown-time goes through Duration.configParser rather than getFloat, so its format is
    /// whatever that parser accepts, not the plain seconds used for delay-time.
    /// </summary>
    public static readonly Config.Parser<object, SubscriptionData> subscriptionParser =
      Config.configParser.flatMapTry((path, cfg) => new SubscriptionData(
        cfg.get("countdown-time", Duration.configParser),
        cfg.getBool("pitch-text-variant-is-a")
      ));

    /// <summary>
    /// The experiment name is kept only if every entry of required-ab-test-capabilities is a known
    /// capability; one unknown entry turns experimentName into None. All short-circuits: for
    /// ["fps", "foo", "bar"] it accepts fps, logs foo and returns false without reaching bar. An
    /// empty list makes All return true and keeps the name.
    /// </summary>
    public static readonly Config.Parser<object, AnalyticsData> analyticsParser =
      Config.configParser.flatMapTry(
        (path, cfg) => new AnalyticsData(
          cfg.getString("experiment-name")
            .nonEmptyOpt()
            .filter(_ => cfg
              .getList<string>("required-ab-test-capabilities", Config.stringParser)
              .All(s => {
                var parsed = ABTestCapability_.parse(s);
                // The isDebug guard keeps the interpolated message from being built when debug
                // logging is off.
                if (parsed.isNone && Log.d.isDebug())
                  Log.d.debug($"Unknown A/B test capability: '{s}', skipping.");
                return parsed.isSome;
              })
            )
        )
      );

    /// <summary>
    /// Both counts are read with getUInt, so the stored values cannot be negative.
    /// </summary>
    public static readonly Config.Parser<object, InitGameSettings> initGameSettingsParser =
      Config.configParser.flatMapTry(
        (path, cfg) => new InitGameSettings(
          cfg.getUInt("lorvarel-config-at-nth-level-load"),
          cfg.getUInt("lorvarel-ads-at-nth-level-load")
        )
      );

    /// <summary>
    /// Reads each top-level section by key and passes the nested sections to the section parsers.
    /// generalGameSettingsParser is declared further down but is only read when this lambda runs.
    /// Any outside access to parser first completes static initialisation, so every field is set by
    /// then. Moving such a reference out of the lambda would read null, because static fields
    /// initialise in textual order.
    /// </summary>
    public static readonly Config.Parser<object, GameConfigCommon> parser =
      Config.configParser.flatMapTry((path, cfg) => new GameConfigCommon(
        cfg.get("rate-us", rateUsParser),
        cfg.get("subscriptions", subscriptionParser),
        cfg.get("general-settings", generalGameSettingsParser),
        cfg.get("init", initGameSettingsParser),
        cfg.getInt("target-fps"),
        cfg.get("analytics", analyticsParser),
        cfg.getBool("rewarded-ad-required-to-win-a-car"),
        cfg.getBool("use-accelerometer-to-move-subscription-key"),
        cfg.getBool("subscription-ui-enabled"),
        cfg
          .get("unlock-next-world-upon-finishing", Config.opt(Config.boolParser))
          .map(a => new UnlockNextWorldUponFinishingLastLevelOfCurrentWorld(a)),
        cfg.get("worlds-display-mode", Config.opt(WorldsDisplayMode_.parser))
      ));

    /// <summary>
    /// ToImmutableHashSet drops duplicate screens, so listing a screen twice in show-banner-screens
    /// has the same effect as listing it once. Each offerwall screen maps to its own options,
    /// parsed by showOfferwallScreenParser.
    /// </summary>
    public static readonly Config.Parser<object, GeneralGameSettings> generalGameSettingsParser =
      Config.configParser.flatMapTry((path, cfg) => new GeneralGameSettings(
        cfg.getBool("always-refresh-banner"),
        cfg.getList("show-banner-screens", screensParser).ToImmutableHashSet(),
        cfg.getDict("show-offerwall-screens", screensParser, showOfferwallScreenParser),
        cfg.getBool("start-screen.more-games-enabled"),
        cfg.getBool("start-screen.rate-us-enabled")
      ));

    /// <summary>
    /// banned-ad-networks maps each ad network, parsed by AdNetwork_.cfgParser, to a ban mode
    /// parsed by banModeParser.
    /// </summary>
    public static readonly Config.Parser<object, ShowOfferwallScreenOpts> showOfferwallScreenParser =
      Config.configParser.flatMapTry((path, cfg) => new ShowOfferwallScreenOpts(
        cfg.getDict(
          "banned-ad-networks",
          com.beltelor.LORVARELGame.AdNetworks.AdNetwork_.cfgParser,
          banModeParser
        )
      ));

    /// <summary>
    /// Matches only the exact, case-sensitive strings game-handled, sdk-handled and both; any other
    /// string, including "Both", yields None.
    /// </summary>
    public static readonly Config.Parser<object, ShowOfferwallScreenOpts.BanMode> banModeParser =
        Config.stringParser.flatMap((path, s) => {
          if (s == "game-handled") return ShowOfferwallScreenOpts.BanMode.GameHandled.some();
          if (s == "sdk-handled") return ShowOfferwallScreenOpts.BanMode.SDKHandled.some();
          if (s == "both") return ShowOfferwallScreenOpts.BanMode.Both.some();
          return Option<ShowOfferwallScreenOpts.BanMode>.None;
        }
      );

    #endregion
  }

  /// <summary>
  /// Maps the names listed in required-ab-test-capabilities to ABTestCapability values by exact,
  /// case-sensitive match. Any other string returns None; a null string matches no case and also
  /// returns None. A capability missing from this switch makes analyticsParser drop the experiment
  /// name of any config that lists it.
  /// </summary>
  public static class ABTestCapability_ {
    public static Option<ABTestCapability> parse(string s) {
      switch (s) {
        case "fps": return ABTestCapability.FPS.some();
        case "rewarded-ad-required-to-win-a-car":
          return ABTestCapability.RewardedAdRequiredToWinCar.some();
        case "subscription-countdown-time":
          return ABTestCapability.SubscriptionCountdownTime.some();
        case "subscription-pitch-text":
          return ABTestCapability.SubscriptionPitchText.some();
        case "mini-games-button":
          return ABTestCapability.MiniGamesButton.some();
        case "mini-games-monetization":
          return ABTestCapability.MiniGamesMonetization.some();
        case "subscription-key-movement-type":
          return ABTestCapability.SubscriptionKeyMovementType.some();
        case "fallback-banners":
          return ABTestCapability.FallbackBanners.some();
        case "car-customization":
          return ABTestCapability.CarCustomization.some();
        case "percent-of-car-parts-unlocked-from-group":
          return ABTestCapability.PercentOfCarPartsUnlockedFromGroup.some();
        case "customization-tutorial":
          return ABTestCapability.CustomizationTutorial.some();
        case "coins-for-rewarded-ad":
          return ABTestCapability.CoinsForRewardedAd.some();
        case "next-world-unlock-mode":
          return ABTestCapability.NextWorldUnlockMode.some();
        case "worlds-display-mode":
          return ABTestCapability.WorldsDisplayMode.some();
      }
      return Option<ABTestCapability>.None;
    }
  }

  /// <summary>
  /// Wraps only the experiment name. It is None when nonEmptyOpt yields nothing or when
  /// analyticsParser's capability check fails.
  /// </summary>
  public struct AnalyticsData : IEquatable<AnalyticsData> {
    public readonly Option<string> experimentName;

    public AnalyticsData(Option<string> experimentName) {
      this.experimentName = experimentName;
    }

    public override string ToString() {
      return $"AnalyticsData(experimentName: {experimentName})";
    }

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // With one field the fold reduces to (0 * 397) ^ h = h, so this hash equals
        // experimentName's own hash.
        hashCode = (hashCode * 397) ^ experimentName.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(AnalyticsData other) {
      return experimentName.Equals(other.experimentName);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is AnalyticsData && Equals((AnalyticsData) obj);
    }

    public static bool operator ==(AnalyticsData left, AnalyticsData right) {
      return left.Equals(right);
    }

    public static bool operator !=(AnalyticsData left, AnalyticsData right) {
      return !left.Equals(right);
    }
  }

  /// <summary>
  /// Serializable with mutable public fields, because Unity's serializer skips readonly fields.
  /// Unlike the readonly structs above, these values can be changed after construction.
  /// </summary>
  [Serializable]
  public struct CoinsSettings : IEquatable<CoinsSettings> {
    public Lottery lottery;
    public int worldCoinPrice;
    public int coinsToGiveForWatchedRewardedAd;
    public ScreensEnum[] screensToShowBuyBox;

    [Serializable]
    public struct Lottery : IEquatable<Lottery> {
      public int boxPrice;
      public int additionalCarPrice;

      public Lottery(int boxPrice, int additionalCarPrice) {
        this.boxPrice = boxPrice;
        this.additionalCarPrice = additionalCarPrice;
      }

      public override string ToString() {
        return $"Lottery(boxPrice: {boxPrice}, additionalCarPrice: {additionalCarPrice})";
      }

      /// <summary>
      /// Same fold as GameConfigCommon. For boxPrice 10 and additionalCarPrice 5: 0 * 397 XOR 10 =
      /// 10, then 10 * 397 = 3970, and 3970 XOR 5 = 3975.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ boxPrice;
          hashCode = (hashCode * 397) ^ additionalCarPrice;
          return hashCode;
        }
      }

      public bool Equals(Lottery other) {
        return boxPrice == other.boxPrice && additionalCarPrice == other.additionalCarPrice;
      }

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is Lottery && Equals((Lottery) obj);
      }

      public static bool operator ==(Lottery left, Lottery right) {
        return left.Equals(right);
      }

      public static bool operator !=(Lottery left, Lottery right) {
        return !left.Equals(right);
      }
    }

    public CoinsSettings(Lottery lottery, int worldCoinPrice, int coinsToGiveForWatchedRewardedAd, ScreensEnum[] screensToShowBuyBox) {
      this.lottery = lottery;
      this.worldCoinPrice = worldCoinPrice;
      this.coinsToGiveForWatchedRewardedAd = coinsToGiveForWatchedRewardedAd;
      this.screensToShowBuyBox = screensToShowBuyBox;
    }

    public override string ToString() {
      return $"CoinsSettings(lottery: {lottery}, worldCoinPrice: {worldCoinPrice}, coinsToGiveForWatchedRewardedAd: {coinsToGiveForWatchedRewardedAd}, screensToShowBuyBox: {screensToShowBuyBox})";
    }

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ lottery.GetHashCode();
        hashCode = (hashCode * 397) ^ worldCoinPrice;
        hashCode = (hashCode * 397) ^ coinsToGiveForWatchedRewardedAd;
        hashCode = (hashCode * 397) ^ (screensToShowBuyBox != null ? screensToShowBuyBox.GetHashCode() : 0);
        return hashCode;
      }
    }

    /// <summary>
    /// screensToShowBuyBox is compared with object.Equals and hashed by its array reference, not by
    /// its contents. Two settings holding separate arrays with the same screens are therefore
    /// unequal and may hash differently.
    /// </summary>
    public bool Equals(CoinsSettings other) {
      return lottery.Equals(other.lottery) && worldCoinPrice == other.worldCoinPrice && coinsToGiveForWatchedRewardedAd == other.coinsToGiveForWatchedRewardedAd && object.Equals(screensToShowBuyBox, other.screensToShowBuyBox);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is CoinsSettings && Equals((CoinsSettings) obj);
    }

    public static bool operator ==(CoinsSettings left, CoinsSettings right) {
      return left.Equals(right);
    }

    public static bool operator !=(CoinsSettings left, CoinsSettings right) {
      return !left.Equals(right);
    }
  }

  /// <summary>
  /// Serializable like CoinsSettings but defines no Equals or GetHashCode, so equality falls back
  /// to the default ValueType field comparison.
  /// </summary>
  [Serializable]
  public struct LevelFinishRewards {
    public float baseCarWinningChance;
    public float coinsPerUnit;
    public FRange randomBar;
    public uint[] guaranteedCarWinningAfter;
    public com.beltelor.TLPLib.Data.Duration finishRewardedCooldown;

    /// <summary>
    /// Parameter order differs from field order: guaranteedCarWinningAfter comes second and
    /// coinsPerUnit third, so positional callers must follow this signature.
    /// </summary>
    public LevelFinishRewards(float baseCarWinningChance, uint[] guaranteedCarWinningAfter, float coinsPerUnit, FRange randomBar, Duration finishRewardedCooldown) {
      this.baseCarWinningChance = baseCarWinningChance;
      this.guaranteedCarWinningAfter = guaranteedCarWinningAfter;
      this.coinsPerUnit = coinsPerUnit;
      this.randomBar = randomBar;
      this.finishRewardedCooldown = finishRewardedCooldown;
    }

    public override string ToString() {
      return
        $"LevelFinishRewards[baseCarWinningChance: {baseCarWinningChance}, " +
        $"guaranteedCarWinningAfter: {guaranteedCarWinningAfter}, " +
        $"coinsPerUnit: {coinsPerUnit}, " +
        $"randomBar: {randomBar}, " +
        $"finishRewardedCooldown: {finishRewardedCooldown}, ]";
    }
  }

  /// <summary>
  /// Holds a uint price, unlike the int worldCoinPrice in CoinsSettings; converting between the two
  /// needs an explicit cast.
  /// </summary>
  public struct WorldBuyScreen {
    public readonly uint worldCoinPrice;

    public WorldBuyScreen(uint worldCoinPrice) {
      this.worldCoinPrice = worldCoinPrice;
    }

    public override string ToString() {
      return $"WorldBuyScreen[worldCoinPrice: {worldCoinPrice}, ]";
    }
  }
}

/*
 * Checks how the game's configuration is read: the shipped defaults when there is no remote
 * document, otherwise a remote JSON document with a common and a game section. Each section is
 * parsed on its own. When a value in one fails, that whole section falls back to its default while
 * the other keeps its parsed values, and the failure is logged with its path. Log.d is swapped for
 * RecordingLog in each test so the errors can be counted, and restored in Dispose. Further tests
 * cover the car-winning overrides, the unlock price curve and the offerwall ban rule.
 */
using System.Collections.Generic;
using Assets.Code.Configuration;
using Assets.Code.MiniGames;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using Xunit;

namespace Game.Tests.Configs {
  public class GameConfigTests : EngineTest {
    /// <summary>
    /// Single-quoted JSON: load turns each single quote into a double quote, so no value here can
    /// hold an apostrophe.
    /// </summary>
    const string COMMON = @"{
      'rate-us': { 'delay-time': 60 },
      'subscriptions': { 'countdown-time': 30, 'pitch-text-variant-is-a': true },
      'general-settings': {
        'always-refresh-banner': false, 'show-banner-screens': ['Play'],
        'show-offerwall-screens': { 'Start': { 'banned-ad-networks': { 'tapjoy': 'both' } } },
        'start-screen': { 'more-games-enabled': true, 'rate-us-enabled': false }
      },
      'init': { 'lorvarel-config-at-nth-level-load': 2, 'lorvarel-ads-at-nth-level-load': 3 },
      'target-fps': 30,
      'analytics': { 'experiment-name': 'fps-test', 'required-ab-test-capabilities': ['fps'] },
      'rewarded-ad-required-to-win-a-car': false, 'use-accelerometer-to-move-subscription-key': true,
      'subscription-ui-enabled': false, 'worlds-display-mode': 'BThenAUnlocked'
    }";

    /// <summary>
    /// The theories below swap one fragment of this text at a time, so each fragment they name must
    /// appear verbatim or no bad value is made.
    /// </summary>
    internal const string GAME = @"{
      'car-select': {
        'wrap-carousel-around': false, 'selected-page-items-scale': 1.2, 'adjacent-to-selected-page-items-scale': 0.8,
        'other-pages-items-scale': 0.6, 'space-between-selected-and-adjacent-pages': 700, 'space-between-other-pages': 500,
        'items-per-page': 3,
        'new-car-unlocking': { 'car-unlock-cooldown': 3600, 'car-unlock-price-range': { 'from': 100, 'to': 900 } }
      },
      'general-settings': { 'world-unlock-duration-seconds': 60, 'day-unlocks': true },
      'coin-prices': {
        'lottery-price': 400, 'lottery-additional-car-price': 800, 'unlock-world-coin-price': 3000,
        'coins-to-give-for-watched-rewarded-ad': 50, 'screens-to-show-buy-lottery-box-button': ['CarSelect', 'LevelFinished']
      },
      'level-finish-rewards': {
        'base-car-win-chance': 0.05, 'guaranteed-car-win-after-x-plays': [2, 5], 'coins-per-travelled-meter': 0.2,
        'coins-earned-random-range': { 'from': -0.1, 'to': 0.2 }, 'finish-reward-cooldown-duration': 90
      },
      'mini-games': { 'button-type': 'world-only', 'rewarded-video-monetization-enabled': false, 'banner-monetization-enabled': true }
    }";

    readonly FKRsGameConfig defaultGame = DefaultGameConfigs.fkrs(Option<float>.None, Option<uint[]>.None);
    /// <summary>
    /// Captured before the constructor replaces Log.d; xUnit builds a new instance per test, so
    /// each test starts with an empty RecordingLog.
    /// </summary>
    readonly ILog previousLog = Log.d;
    readonly RecordingLog log = new RecordingLog();

    public GameConfigTests() => Log.d = log;

    public override void Dispose() {
      Log.d = previousLog;
      base.Dispose();
    }

    /// <summary>
    /// Passes the remote text, if any, with the common and game parsers and their defaults, and
    /// keeps only the immediate configs.
    /// </summary>
    LORVARELGameLoader.ImmediateConfigs<GameConfigCommon, FKRsGameConfig> load(Option<string> remote) =>
      LORVARELGameLoader.parseConfigs(
        remote.map(s => s.Replace('\'', '"')),
        GameConfigCommon.parser, DefaultGameConfigs.common, FKRsGameConfig.parser, defaultGame
      ).immediateConfigs;

    /// <summary>
    /// Doubled braces are literal braces in the interpolated string.
    /// </summary>
    static string doc(string common, string game) => $"{{ 'common': {common}, 'game': {game} }}";

    [Fact]
    public void theGameStartsOnTheConfigsItShipsAndReadsARemoteConfigWhenThereIsOne() {
      var shipped = load(Option<string>.None);
      Assert.Equal(DefaultGameConfigs.common, shipped.gameCommon);
      // Same, not just Equal: with no remote document the very default object passed to
      // parseConfigs is returned.
      Assert.Same(defaultGame, shipped.game);
      Assert.Equal(0.01f, shipped.game.levelFinishSettings.baseCarWinningChance);
      Assert.Equal(MiniGamesCfg.defaultCfg, shipped.game.miniGames.get);

      var remote = load(F.some(doc(COMMON, GAME)));
      var common = remote.gameCommon;
      Assert.Equal(60, common.rateUs.delayTime.seconds);
      Assert.Equal((30f, true), (common.subscriptionData.countdownTime.seconds, common.subscriptionData.pitchTextVariantIsA));
      Assert.Equal(new[] { ScreensEnum.Play }, common.general.showBannerScreens);
      Assert.Equal(ShowOfferwallScreenOpts.BanMode.Both, common.general.showOfferwallScreens[ScreensEnum.Start].bannedAdNetworks[AdNetwork.TapJoy]);
      Assert.Equal((true, false), (common.general.startScreenMoreGamesEnabled, common.general.startScreenRateUsEnabled));
      Assert.Equal(new InitGameSettings(2, 3), common.init);
      Assert.Equal(F.some("fps-test"), common.analytics.experimentName);
      Assert.Equal(F.some(WorldsDisplayMode.BThenAUnlocked), common.worldsDisplayMode);
      // Keys absent from the document come back as None without logging an error, as the empty
      // error list at the end shows.
      Assert.True(common.unlockNextWorldUponFinishingLastLevelOfCurrentWorld.isNone);

      var game = remote.game;
      Assert.Equal((3u, 700, false), (game.carSelectCfg.itemsPerPage, game.carSelectCfg.spaceBetweenSelectedAndAdjacentPages, game.carSelectCfg.wrapCarouselAround));
      Assert.Equal(new Range(100, 900), game.carSelectCfg.newCarUnlockingModel.carUnlockPriceRange);
      Assert.Equal(new[] { ScreensEnum.CarSelect, ScreensEnum.LevelFinished }, game.coins.screensToShowBuyBox);
      Assert.Equal(new CoinsSettings.Lottery(400, 800), game.coins.lottery);
      Assert.Equal(new uint[] { 2, 5 }, game.levelFinishSettings.guaranteedCarWinningAfter);
      Assert.Equal((-0.1f, 0.2f), (game.levelFinishSettings.randomBar.from, game.levelFinishSettings.randomBar.to));
      Assert.Equal(90, game.levelFinishSettings.finishRewardedCooldown.seconds);
      Assert.Equal(MiniGamesCfg.MiniGamesButtonType.WorldSelectOnly, game.miniGames.get.miniGamesButtonType);
      Assert.True(game.carCustomization.isNone);
      Assert.Empty(log.errors);
    }

    [Theory]
    [InlineData("'items-per-page': 3", "'items-per-page': -3", "game.car-select.items-per-page: expected a uint, got -3")]
    [InlineData("['CarSelect', 'LevelFinished']", "['CarSelect', 'Garage']", "game.coin-prices.screens-to-show-buy-lottery-box-button[1]: can't parse 'Garage'")]
    [InlineData("'button-type': 'world-only'", "'button-type': 'huge'", "game.mini-games.button-type: can't parse 'huge'")]
    [InlineData("'day-unlocks': true", "'day-unlocks': 'yes'", "game.general-settings.day-unlocks: expected a boolean, got 'yes'")]
    [InlineData("'base-car-win-chance': 0.05, ", "", "game.level-finish-rewards.base-car-win-chance: expected a number, but there is no value")]
    public void aBadGameValueIsReportedWithItsPathAndTheGameConfigFallsBackToItsDefaults(string good, string bad, string error) {
      // The broken game section falls back to defaultGame as a whole, while common is still read
      // (targetFPS 30 comes from COMMON). The last case deletes the key with its comma, so the
      // error is a missing value.
      var configs = load(F.some(doc(COMMON, GAME.Replace(good, bad))));
      Assert.Same(defaultGame, configs.game);
      Assert.Equal(30, configs.gameCommon.targetFPS);
      Assert.Contains(error, Assert.Single(log.errors));
    }

    [Fact]
    public void badCommonValuesAndABrokenDocumentFallBackToTheShippedConfigs() {
      // An unknown ad network name fails common alone; the game section is still parsed.
      var badNetwork = load(F.some(doc(COMMON.Replace("'tapjoy'", "'fyber'"), GAME)));
      Assert.Equal(DefaultGameConfigs.common, badNetwork.gameCommon);
      Assert.Equal(3u, badNetwork.game.carSelectCfg.itemsPerPage);
      Assert.Contains("common.general-settings.show-offerwall-screens.Start.banned-ad-networks.fyber: can't parse 'fyber'", Assert.Single(log.errors));

      var broken = load(F.some("{ 'common': "));
      Assert.Equal(DefaultGameConfigs.common, broken.gameCommon);
      Assert.Same(defaultGame, broken.game);
      // Three includes the earlier network error, so the unparsable document logs two.
      Assert.Equal(3, log.errors.Count);
    }

    [Theory]
    [InlineData("'fps-test'", "['fps', 'worlds-display-mode']", "fps-test")]
    [InlineData("'fps-test'", "['fps', 'teleportation']", null)]
    [InlineData("''", "['fps']", null)]
    public void anExperimentIsJoinedOnlyWhenItIsNamedAndTheGameKnowsEveryCapabilityItRequires(
      string name, string capabilities, string joined
    ) {
      // Only the first row names capabilities the game knows; an unknown capability or an empty
      // name leaves no experiment, which a null joined stands for.
      var common = load(F.some(doc(COMMON.Replace("'fps-test'", name).Replace("['fps']", capabilities), GAME))).gameCommon;
      Assert.Equal(F.opt(joined), common.analytics.experimentName);
    }

    [Fact]
    public void remoteOverridesOfTheCarWinningOddsReplaceTheShippedOnes() {
      var cfg = DefaultGameConfigs.fkrs(F.some(0.5f), F.some(new uint[] { 1 }));
      Assert.Equal(0.5f, cfg.levelFinishSettings.baseCarWinningChance);
      Assert.Equal(new uint[] { 1 }, cfg.levelFinishSettings.guaranteedCarWinningAfter);
      // The overrides apply only to the config built with them; defaultGame keeps its shipped
      // list.
      Assert.Equal(new uint[] { 3, 10, 20, 35 }, defaultGame.levelFinishSettings.guaranteedCarWinningAfter);
    }

    [Fact]
    public void aNewCarCostsLessTheLessOfItsLockTimeIsLeft() {
      var cfg = new NewCarUnlockingModelCfg(new Duration(6000), new Range(100, 1000));
      Assert.Equal(1000, cfg.carUnlockPrice(new Duration(6000)));
      // The price grows linearly with the time left: 100 + 900 times 2000 / 6000 = 400, so a full
      // cooldown costs 1000 and none costs 100.
      Assert.Equal(400, cfg.carUnlockPrice(new Duration(2000)));
      Assert.Equal(100, cfg.carUnlockPrice(new Duration(0)));
    }

    [Fact]
    public void anOfferwallIsHiddenOnAScreenOnlyWhereItsNetworkIsBannedForItsKind() {
      // The offerwall under test is game-handled, on the network the ban rows name.
      var offerwall = new LorvarelOfferwall(
        new GameHandledOfferwallFns(AdNetwork.TapJoy, RxRef.a(true), () => { }), new OfferwallMoreExpensiveThanBanner(true)
      );
      bool shown(params (AdNetwork, ShowOfferwallScreenOpts.BanMode)[] bans) {
        var dict = new Dictionary<AdNetwork, ShowOfferwallScreenOpts.BanMode>();
        foreach (var (network, mode) in bans) dict.Add(network, mode);
        return new ShowOfferwallScreenOpts(dict).shouldShowOfferwall(offerwall);
      }
      Assert.True(shown());
      Assert.True(shown((AdNetwork.BELTARIX, ShowOfferwallScreenOpts.BanMode.Both)));
      // An SDKHandled ban on that network does not hide a game-handled offerwall; GameHandled or
      // Both does, and a ban on another network leaves it shown.
      Assert.True(shown((AdNetwork.TapJoy, ShowOfferwallScreenOpts.BanMode.SDKHandled)));
      Assert.False(shown((AdNetwork.TapJoy, ShowOfferwallScreenOpts.BanMode.GameHandled)));
      Assert.False(shown((AdNetwork.TapJoy, ShowOfferwallScreenOpts.BanMode.Both)));
    }

    /// <summary>
    /// Records only ERROR messages; willLog compares levels by their enum order against level,
    /// which starts at INFO.
    /// </summary>
    class RecordingLog : ILog {
      public readonly List<string> errors = new List<string>();
      public Log.Level level { get; set; } = Log.Level.INFO;
      public bool willLog(Log.Level l) => l <= level;
      public void log(Log.Level l, string message, UnityEngine.Object context) {
        if (l == Log.Level.ERROR) errors.Add(message);
      }
    }
  }
}

/*
 * Holds the hard-coded default configuration objects for the game: an advanced config type with
 * its parser, and a static class that builds common, advanced and FKRs settings from literal
 * values. DefaultGameConfigs composes small static pieces (banner screens, offerwall options,
 * rate-us and subscription timings, init settings) into GameConfigCommon. fkrs builds a fresh
 * FKRsGameConfig on every call and accepts two optional overrides, for car-winning chance and
 * guaranteed wins. The static fields depend on one another and are initialized in textual order
 * when the type is first used.
 */
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using Assets.Code.MiniGames;

namespace Assets.Code.Configuration {
    /// <summary>
    /// Implements both config interfaces, but miniGames is always None, so this config never
    /// supplies mini-game settings.
    /// </summary>
    public class AdvancedMotoGameConfig : IGameSpecificConfig, IImmediateConfig {
        public const uint version = 2u;
        public static readonly CfgSubVer subversion = new CfgSubVer(1);

        public readonly AdvancedSettings advancedSettings;

        public Option<MiniGamesCfg> miniGames => Option<MiniGamesCfg>.None;

        public AdvancedMotoGameConfig (AdvancedSettings advancedSettings) {
            this.advancedSettings = advancedSettings;
        }

        public override string ToString() => $"AdvancedMotoGameConfig[advancedSettings: {advancedSettings}]";

        /// <summary>
        /// Reuses AdvancedSettings.parser and only wraps its result; the config path is ignored and
        /// the constructor just stores the value, so any parse failure comes from
        /// AdvancedSettings.parser.
        /// </summary>
        public static readonly Config.Parser<object, AdvancedMotoGameConfig> parser = AdvancedSettings.parser.map(
             (path, s) => new AdvancedMotoGameConfig(s)
        );
    }

    public static class DefaultGameConfigs {

        /// <summary>
        /// Passed into generalGameSettings below, so it must stay declared above it: static
        /// initializers run in textual order, and a field declared later would still be null when
        /// read.
        /// </summary>
        static readonly System.Collections.Immutable.ImmutableHashSet<Screens.enums.ScreensEnum> showBannerScreens = System.Collections.Immutable.ImmutableHashSet.Create(
            Screens.enums.ScreensEnum.Play, Screens.enums.ScreensEnum.LevelFinished, Screens.enums.ScreensEnum.CarSelect
        );

        /// <summary>
        /// Has an empty ad-network ban map, and this same instance is shared by the Start,
        /// CarSelect and LevelFinished entries below.
        /// </summary>
        static readonly ShowOfferwallScreenOpts defaultShowOfferwallScreenOpts = new ShowOfferwallScreenOpts(new System.Collections.Generic.Dictionary<com.beltelor.LORVARELGame.AdNetworks.AdNetwork, ShowOfferwallScreenOpts.BanMode>());

        /// <summary>
        /// WorldSelect is the only screen with a non-empty map, where it marks TapJoy as
        /// SDKHandled; screens missing from this dictionary, such as Play, have no entry at all.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<Screens.enums.ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens = new System.Collections.Generic.Dictionary<Screens.enums.ScreensEnum, ShowOfferwallScreenOpts> {
            { Screens.enums.ScreensEnum.Start, defaultShowOfferwallScreenOpts },
            { Screens.enums.ScreensEnum.CarSelect, defaultShowOfferwallScreenOpts },
            {
                Screens.enums.ScreensEnum.WorldSelect,
                new ShowOfferwallScreenOpts(
                    new System.Collections.Generic.Dictionary<com.beltelor.LORVARELGame.AdNetworks.AdNetwork, ShowOfferwallScreenOpts.BanMode>
                    {
                        { com.beltelor.LORVARELGame.AdNetworks.AdNetwork.TapJoy, ShowOfferwallScreenOpts.BanMode.SDKHandled }
                    }
                )
            },
            { Screens.enums.ScreensEnum.LevelFinished, defaultShowOfferwallScreenOpts },
        };

        static readonly RateUsData rateUs = new RateUsData(
            Duration.fromSeconds(120)
        );

        static readonly SubscriptionData subscription = new SubscriptionData(
            Duration.fromSeconds(25), false
        );

        static readonly GeneralGameSettings generalGameSettings = new GeneralGameSettings(
            alwaysRefreshBanner: true,
            showBannerScreens: showBannerScreens,
            showOfferwallScreens: showOfferwallScreens,
            startScreenMoreGamesEnabled: false,
            startScreenRateUsEnabled: false
        );

        /// <summary>
        /// Both counters are 1, so config and ads initialisation are tied to the first level load.
        /// </summary>
        static readonly InitGameSettings initGameSettings = new InitGameSettings(
            initTLPConfigAtNthLevelLoad: 1,
            initTLPAdsAtNthLevelLoad: 1
        );

        /// <summary>
        /// The last two arguments are positional None values, for next-world unlocking and worlds
        /// display mode. C# accepts positional arguments after named ones only while each named
        /// argument sits in its own parameter position, so reordering the named ones would stop
        /// this from compiling.
        /// </summary>
        public static readonly GameConfigCommon common = new GameConfigCommon(
            rateUs: rateUs,
            subscriptionData: subscription,
            general: generalGameSettings,
            init: initGameSettings,
            targetFPS: 60,
            analytics: new AnalyticsData(Option<string>.None),
            rewardedAdRequiredToWinCar: true,
            useAccelerometerToMoveSubscriptionKey: false,
            subscriptionUIEnabled: true,
            Option<GameType.UnlockNextWorldUponFinishingLastLevelOfCurrentWorld>.None,
            Option<WorldsDisplayMode>.None
        );

        /// <summary>
        /// Built once during type initialization, and the same instance is seen by every reader.
        /// </summary>
        public static readonly AdvancedMotoGameConfig advanced = new AdvancedMotoGameConfig(
            new AdvancedSettings(5, 5.minutes(), Defines.ALL_CONTENT_UNLOCKED)
        );

        /// <summary>
        /// Creates new objects on every call, so callers never share the default guaranteed-wins
        /// array or any nested settings. Each override falls back to its literal default when it is
        /// None: with both None, the chance is 0.01f and the guarantees are {3, 10, 20, 35}.
        /// </summary>
        public static FKRsGameConfig fkrs(
          Option<float> baseCarWinningChanceOverride,
          Option<uint[]> guaranteedCarWinningAfterOverride
      ) {
            // The car unlock price range has equal ends (1500, 1500), so it spans a single price.
            // randomBar runs from -0.15 to 0.10, and the car unlock cooldown is 6 hours.
            return new FKRsGameConfig(
                new FKRsGameCfgData(
                    carSelectCfg: new CarSelectCfg(
                        wrapCarouselAround: true,
                        selectedPageItemsScale: 1.05f,
                        adjacentToSelectedPageItemsScale: 0.7f,
                        otherPagesItemsScale: 0.7f,
                        spaceBetweenSelectedAndAdjacentPages: 860,
                        spaceBetweenOtherPages: 660,
                        itemsPerPage: 4,
                        newCarUnlockingModel: new NewCarUnlockingModelCfg(
                            carUnlockCooldown: 6.hours(),
                            carUnlockPriceRange: new Range(1500, 1500)
                        )
                    ),
                    generalKids: new GeneralGameSettingsKids(
                        worldUnlockDuration: 90,
                        dayUnlocks: false
                    ),
                    coins: new CoinsSettings(
                        lottery: new CoinsSettings.Lottery(
                            boxPrice: 500,
                            additionalCarPrice: 1000
                        ),
                        worldCoinPrice: 5000,
                        coinsToGiveForWatchedRewardedAd: 100,
                        screensToShowBuyBox: new[] { Screens.enums.ScreensEnum.CarSelect }
                    ),
                    levelFinishSettings: new LevelFinishRewards(
                        // Remote cfg values
                        baseCarWinningChance: baseCarWinningChanceOverride.getOrElse(0.01f), 
                        // Remote cfg values
                        guaranteedCarWinningAfter: guaranteedCarWinningAfterOverride.getOrElse(new uint[] { 3, 10, 20, 35 }), 
                  
                        coinsPerUnit: 0.1f,
                        randomBar: new FRange(-0.15f, 0.10f),
                        finishRewardedCooldown: 2.minutes()
                    ),
                    miniGamesCfg: new UnityOptionMiniGamesCfg(MiniGamesCfg.defaultCfg.some()), 
                    carCustomizationCfg: new UnityOptionCarCustomizationCfg(
                        new CarCustomizationCfg(
                            new PartUnlocksForAllCarsCfg(false),
                            new PercentOfCarPartsUnlockedFromGroupByDefault(0f, 0),
                            100,
                            showCustomizationTutorial: true).some()
                    )
                )
            );
        }
    }
}

/*
 * Defines the FKRs game data bundle, its config parsers and its Unity-serializable wrappers. Each
 * parser uses flatMapTry to read one named sub-section of a config object and builds the nested
 * settings field by field. The top-level parser combines six of them into FKRsGameCfgData, with
 * the mini-game and car-customization sections parsed through opt() and wrapped in UnityOption
 * subclasses. A ScriptableObject asset seeds its data from DefaultGameConfigs.fkrs without
 * overrides, and FKRsGameCfgData provides value equality and hashing over its six fields.
 */
using System;
using Assets.Code.MiniGames;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using static com.beltelor.TLPLib.Configuration.Config;
using static com.beltelor.TLPLib.Configuration.ConfigExts;
using static com.beltelor.TLPLib.Configuration.IConfigExts;

namespace Assets.Code.Configuration {
    /// <summary>
    /// A newly created asset starts from the default fkrs data, because the field initializer calls
    /// DefaultGameConfigs.fkrs with both overrides set to None.
    /// </summary>
    public class FKRsGameCfgDataSO : ScriptableObject {
        [SerializeField, NotNull] FKRsGameCfgData _cfgData = DefaultGameConfigs.fkrs(
            Option<float>.None, Option<uint[]>.None 
        ).data;
        public FKRsGameCfgData cfgData => _cfgData;
    }

    /// <summary>
    /// Concrete non-generic subclasses of UnityOption give Unity's serializer a closed type to
    /// store; this one keeps only the implicit parameterless constructor.
    /// </summary>
    [Serializable]
    public class UnityOptionFkrsGameCfgDataSO : UnityOption<FKRsGameCfgDataSO> { }

    [Serializable]
    public class UnityOptionMiniGamesCfg : UnityOption<MiniGamesCfg> {
        /// <summary>
        /// Forwards an Option, so parsers and defaults can wrap Some or None directly.
        /// </summary>
        public UnityOptionMiniGamesCfg(Option<MiniGamesCfg> value) : base(value) { }
    }

    [Serializable]
    public class UnityOptionCarCustomizationCfg : UnityOption<CarCustomizationCfg> {
        public UnityOptionCarCustomizationCfg(Option<CarCustomizationCfg> value) : base(value) { }
    }

    [Serializable]
    public class FKRsGameCfgData : IEquatable<FKRsGameCfgData> {
        /// <summary>
        /// Arguments are positional and must stay in the constructor's parameter order. The
        /// sub-parsers declared below this field are referenced inside the lambda, so they are read
        /// at parse time rather than during static initialization, when they would still be null.
        /// </summary>
        public static readonly Parser<object, FKRsGameCfgData> parser =
            configParser.flatMapTry(
                (path, subConfig) => new FKRsGameCfgData(
                      subConfig.get( "car-select", carSelectCfgParser )
                    , subConfig.get( "general-settings", generalGameSettingsKidsParser )
                    , subConfig.get( "coin-prices", coinsSettingsParser )
                    , subConfig.get( "level-finish-rewards", levelFinishRewardsParser )
                    , subConfig.get( "mini-games", miniGamesCfgParser.opt().map( a => new UnityOptionMiniGamesCfg( a ) ) )
                    , subConfig.get( "car-customization", carCustomizationCfgParser.opt().map( a => new UnityOptionCarCustomizationCfg( a ) ) )
        ));

        /// <summary>
        /// Each key maps onto one CarSelectCfg parameter; items-per-page is read as unsigned, and
        /// the unlocking model is handed to NewCarUnlockingModelCfg.parser under its own nested
        /// key.
        /// </summary>
        public static readonly Parser<object, CarSelectCfg> carSelectCfgParser = configParser.flatMapTry(
            (path, cfg) => new CarSelectCfg(
                wrapCarouselAround: cfg.getBool( "wrap-carousel-around" ),
                selectedPageItemsScale: cfg.getFloat( "selected-page-items-scale" ),
                adjacentToSelectedPageItemsScale: cfg.getFloat( "adjacent-to-selected-page-items-scale" ),
                otherPagesItemsScale: cfg.getFloat( "other-pages-items-scale" ),
                spaceBetweenSelectedAndAdjacentPages: cfg.getInt( "space-between-selected-and-adjacent-pages" ),
                spaceBetweenOtherPages: cfg.getInt( "space-between-other-pages" ),
                itemsPerPage: cfg.getUInt( "items-per-page" ),
                newCarUnlockingModel: cfg.get( "new-car-unlocking", NewCarUnlockingModelCfg.parser )
            )
        );

        /// <summary>
        /// Positional arguments: first the seconds read from world-unlock-duration-seconds, then
        /// the day-unlocks flag.
        /// </summary>
        public static readonly Parser<object, GeneralGameSettingsKids> generalGameSettingsKidsParser = configParser.flatMapTry(
            (path, cfg) => new GeneralGameSettingsKids(
                cfg.getFloat( "world-unlock-duration-seconds" ),
                cfg.getBool( "day-unlocks" )
            )
        );

        /// <summary>
        /// Two flat keys, lottery-price and lottery-additional-car-price, are combined into one
        /// Lottery. The screen list is parsed with GameConfigCommon.screensParser and converted to
        /// an array.
        /// </summary>
        public static readonly Parser<object, CoinsSettings> coinsSettingsParser = configParser.flatMapTry(
            (path, cfg) => new CoinsSettings(
                new CoinsSettings.Lottery( cfg.getInt( "lottery-price" ), cfg.getInt( "lottery-additional-car-price" ) ),
                cfg.getInt( "unlock-world-coin-price" ),
                cfg.getInt( "coins-to-give-for-watched-rewarded-ad" ),
                cfg.getList<Screens.enums.ScreensEnum>( "screens-to-show-buy-lottery-box-button", GameConfigCommon.screensParser ).ToArray()
            )
        );

        /// <summary>
        /// Argument order mirrors LevelFinishRewards: the win chance, the guaranteed-win thresholds
        /// as a uint array, coins per metre, the random range, and the cooldown parsed by
        /// Duration.configParser.
        /// </summary>
        public static readonly Parser<object, LevelFinishRewards> levelFinishRewardsParser = configParser.flatMapTry(
            (path, cfg) => new LevelFinishRewards(
                cfg.getFloat( "base-car-win-chance" ),
                cfg.getList("guaranteed-car-win-after-x-plays", uintParser).ToArray(),
                cfg.getFloat( "coins-per-travelled-meter" ),
                cfg.getFRange( "coins-earned-random-range" ),
                cfg.get( "finish-reward-cooldown-duration", Duration.configParser )
            )
        );

        /// <summary>
        /// The button type goes through the private string parser below; the two monetization flags
        /// are plain booleans.
        /// </summary>
        public static readonly Parser<object, MiniGamesCfg> miniGamesCfgParser = configParser.flatMapTry(
            (path, cfg) => new MiniGamesCfg(
                cfg.get( "button-type", miniGamesButtonTypeParser ),
                cfg.getBool( "rewarded-video-monetization-enabled" ),
                cfg.getBool( "banner-monetization-enabled" )
            )
        );

        /// <summary>
        /// Accepts exactly five lowercase strings, matched exactly and case-sensitively. For
        /// example, "Small" or " small" yields None, like any other unknown value.
        /// </summary>
        static readonly Parser<object, MiniGamesCfg.MiniGamesButtonType> miniGamesButtonTypeParser = stringParser.flatMap(
            (path, s) => (
                s == "small" ? Option.Some( MiniGamesCfg.MiniGamesButtonType.StartScreenSmall ) :
                s == "large" ? Option.Some( MiniGamesCfg.MiniGamesButtonType.StartScreenLarge ) :
                s == "small-and-world" ? Option.Some( MiniGamesCfg.MiniGamesButtonType.StartScreenSmallAndWorldSelect ) :
                s == "large-and-world" ? Option.Some( MiniGamesCfg.MiniGamesButtonType.StartScreenLargeAndWorldSelect ) :
                s == "world-only" ? Option.Some( MiniGamesCfg.MiniGamesButtonType.WorldSelectOnly ) :
                Option<MiniGamesCfg.MiniGamesButtonType>.None
            )
        );

        /// <summary>
        /// The default-unlock percent and the maximum unlocked-part count are read together into
        /// one object; the base part price is unsigned.
        /// </summary>
        public static readonly Parser<object, CarCustomizationCfg> carCustomizationCfgParser = configParser.flatMapTry(
            (path, cfg) => new CarCustomizationCfg(
                 new PartUnlocksForAllCarsCfg( cfg.getBool("part-unlocks-for-all-cars") ),
                 new PercentOfCarPartsUnlockedFromGroupByDefault( 
                     cfg.getFloat( "percent-of-car-parts-unlocked-by-default" ),
                     cfg.getUInt( "maximum-count-of-unlocked-car-parts-by-default" ) 
                 ),
                 cfg.getUInt( "base-part-coin-price" ),
                 cfg.getBool( "show-tutorial" )
            )
        );

        /// <summary>
        /// Public non-readonly fields, which Unity serializes; changing any of them also changes
        /// the equality and hash results.
        /// </summary>
        public CarSelectCfg carSelectCfg;
        public GeneralGameSettingsKids generalKids;
        public CoinsSettings coins;
        public LevelFinishRewards levelFinishSettings;
        public UnityOptionMiniGamesCfg miniGamesCfg;
        public UnityOptionCarCustomizationCfg carCustomizationCfg;

        public FKRsGameCfgData(
            CarSelectCfg carSelectCfg, 
            GeneralGameSettingsKids generalKids,
            CoinsSettings coins,
            LevelFinishRewards levelFinishSettings,
            UnityOptionMiniGamesCfg miniGamesCfg,
            UnityOptionCarCustomizationCfg carCustomizationCfg
        ) {
            this.carSelectCfg = carSelectCfg;
            this.generalKids = generalKids;
            this.coins = coins;
            this.levelFinishSettings = levelFinishSettings;
            this.miniGamesCfg = miniGamesCfg;
            this.carCustomizationCfg = carCustomizationCfg;
        }

        public override string ToString() =>
            $"FKRsGameCfgData(carSelectCfg: {carSelectCfg}, generalKids: {generalKids}, coins: {coins}, levelFinishSettings: {levelFinishSettings}, miniGamesCfg: {miniGamesCfg}, carCustomizationCfg: {carCustomizationCfg})";

        /// <summary>
        /// Combines the field hashes with the multiply-by-397-then-XOR pattern, starting from 0.
        /// Overflow wraps, because arithmetic is unchecked by default. The two UnityOption fields
        /// contribute 0 when they are null.
        /// </summary>
        public override int GetHashCode() {
            int hashCode = 0;
            hashCode = (hashCode * 397 ) ^ carSelectCfg.GetHashCode();
            hashCode = (hashCode * 397 ) ^ generalKids.GetHashCode();
            hashCode = (hashCode * 397 ) ^ coins.GetHashCode();
            hashCode = (hashCode * 397 ) ^ levelFinishSettings.GetHashCode();
            hashCode = (hashCode * 397 ) ^ (miniGamesCfg == null ? 0 : miniGamesCfg.GetHashCode());
            hashCode = (hashCode * 397 ) ^ (carCustomizationCfg == null ? 0 : carCustomizationCfg.GetHashCode());
            return hashCode;
        }

        /// <summary>
        /// Compares field by field using each nested type's Equals, and stops at the first
        /// mismatch.
        /// </summary>
        public bool Equals(FKRsGameCfgData other) => 
            carSelectCfg.Equals( other.carSelectCfg ) &&
            generalKids.Equals( other.generalKids ) &&
            coins.Equals( other.coins ) &&
            levelFinishSettings.Equals( other.levelFinishSettings ) &&
            (miniGamesCfg).Equals( other.miniGamesCfg ) && 
            (carCustomizationCfg).Equals( other.carCustomizationCfg );

        /// <summary>
        /// Reference checks run first: null gives false, and the same instance gives true without
        /// comparing any fields.
        /// </summary>
        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;

            return obj is FKRsGameCfgData && Equals( (FKRsGameCfgData) obj );
        }

        /// <summary>
        /// Calls the static object.Equals, which returns true for two nulls, false when only one
        /// side is null, and otherwise uses the Equals(object) override above.
        /// </summary>
        public static bool operator ==(FKRsGameCfgData left, FKRsGameCfgData right) => Equals( left, right );

        public static bool operator !=(FKRsGameCfgData left, FKRsGameCfgData right) => !Equals( left, right );
    }
}

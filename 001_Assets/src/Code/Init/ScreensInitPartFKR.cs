/*
 * Wires the FKR game type's extra screens and behaviour into the shared screen setup. The public
 * constructor turns an args bundle into LazyVal screen factories and chains to a private
 * constructor, which hands those screens to the base class and keeps them for later use. After the
 * base init, init subscribes to buttons, car clicks, level events and the active screen, so that
 * navigation, voice-over, coins-view visibility and offerwall display follow what the player is
 * viewing. handleScreenEvent, screenChanged and the overridden properties then adjust base
 * behaviour for buying boxes and coins, per-screen sounds, the box button and the daily reward
 * shown after Start.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.CarCustomization;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Lottery;
using Assets.modules.module_sounds;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using UnityEngine;

namespace Assets.Code.Init {
    public class ScreensInitPartFKR : ScreensInitPart {
        protected delegate void CustomizationCompleteFn(bool goToPlay);

        /// <summary>
        /// Immutable bundle of every dependency the public constructor needs, with member-wise
        /// equality and hashing so two bundles built from the same parts compare equal.
        /// </summary>
        public sealed class ScreensInitPartArgsFKR : IEquatable<ScreensInitPartArgsFKR> {
            public readonly ScreensInitPartArgs baseArgs;
            public readonly DataForGameTypeFKR gameData;
            public readonly FKRsGameConfig gameConfig;
            public readonly FKRsStateModel gameModel;
            public readonly GameCoinsView.Init gameCoinsView;
            public readonly TagPrefab<LotteryScreen> lotteryScreen;
            public readonly DailyRewards dailyRewards;
            public readonly Promise<IRxVal<bool>> disableCoinsViewPlusIconPromise;
            public readonly LazyVal<BuyBoxButton.Init> buyBoxButton;
            public readonly ScreensInitPart.BuyCoinsDialog buyCoinsDialog;
            public readonly GameObjectPool<GameObject> coinPool;

            public ScreensInitPartArgsFKR(
                ScreensInitPartArgs baseArgs, DataForGameTypeFKR gameData,
                FKRsGameConfig gameConfig, FKRsStateModel gameModel, GameCoinsView.Init gameCoinsView,
                TagPrefab<LotteryScreen> lotteryScreen, DailyRewards dailyRewards, Promise<IRxVal<bool>> disableCoinsViewPlusIconPromise,
                LazyVal<BuyBoxButton.Init> buyBoxButton, ScreensInitPart.BuyCoinsDialog buyCoinsDialog,
                GameObjectPool<GameObject> coinPool
                ) {
                this.baseArgs = baseArgs;
                this.gameData = gameData;
                this.gameConfig = gameConfig;
                this.gameModel = gameModel;
                this.gameCoinsView = gameCoinsView;
                this.lotteryScreen = lotteryScreen;
                this.dailyRewards = dailyRewards;
                this.disableCoinsViewPlusIconPromise = disableCoinsViewPlusIconPromise;
                this.buyBoxButton = buyBoxButton;
                this.buyCoinsDialog = buyCoinsDialog;
                this.coinPool = coinPool;
            }

            public override string ToString() =>
                $"ScreensInitPartArgsFKR(baseArgs: {baseArgs}, gameData: {gameData}, gameConfig: {gameConfig}, gameModel: {gameModel}, gameCoinsView: {gameCoinsView}, lotteryScreen: {lotteryScreen}, dailyRewards: {dailyRewards}, disableCoinsViewPlusIconPromise: {disableCoinsViewPlusIconPromise}, buyBoxButton: {buyBoxButton}, buyCoinsDialog: {buyCoinsDialog}, coinPool: {coinPool})";

            /// <summary>
            /// Folds each field's hash into the total with hash * 397 ^ fieldHash, and a null field
            /// counts as 0. If every field is null the result is 0; if only baseArgs has hash h,
            /// the ten later null fields each multiply by 397, giving h * 397^10, with overflow
            /// wrapping inside unchecked.
            /// </summary>
            public override int GetHashCode() {
                unchecked {
                    var hashCode = 0;
                    hashCode = (hashCode * 397) ^ (baseArgs != null ? baseArgs.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (gameData != null ? gameData.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (gameConfig != null ? gameConfig.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (gameModel != null ? gameModel.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (gameCoinsView != null ? gameCoinsView.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (lotteryScreen != null ? lotteryScreen.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (dailyRewards != null ? dailyRewards.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (disableCoinsViewPlusIconPromise != null ? disableCoinsViewPlusIconPromise.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (buyBoxButton != null ? buyBoxButton.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (buyCoinsDialog != null ? buyCoinsDialog.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (coinPool != null ? coinPool.GetHashCode() : 0);
                    return hashCode;
                }
            }

            public bool Equals(ScreensInitPartArgsFKR other) {
                return baseArgs.Equals(other.baseArgs) && gameData.Equals(other.gameData) && gameConfig.Equals(other.gameConfig) && gameModel.Equals(other.gameModel) && gameCoinsView.Equals(other.gameCoinsView) && lotteryScreen.Equals(other.lotteryScreen) && dailyRewards.Equals(other.dailyRewards) && disableCoinsViewPlusIconPromise.Equals(other.disableCoinsViewPlusIconPromise) && buyBoxButton.Equals(other.buyBoxButton) && buyCoinsDialog.Equals(other.buyCoinsDialog) && coinPool.Equals(other.coinPool);
            }

            /// <summary>
            /// Returns false for null and true for the same reference; otherwise it delegates to
            /// the typed Equals only when obj is this exact sealed type.
            /// </summary>
            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                return obj is ScreensInitPartArgsFKR && Equals((ScreensInitPartArgsFKR) obj);
            }

            public static bool operator ==(ScreensInitPartArgsFKR left, ScreensInitPartArgsFKR right) {
                return Equals(left, right);
            }

            public static bool operator !=(ScreensInitPartArgsFKR left, ScreensInitPartArgsFKR right) {
                return !Equals(left, right);
            }
        }

        /// <summary>
        /// These three properties read through gameModel on each access instead of caching the
        /// sub-models.
        /// </summary>
        private Models.GameCoinsModel gameCoins => gameModel.gameCoins;
        private GameFreeBoxesModel gameFreeBoxesModel => gameModel.gameFreeBoxes;
        private DailyRewardsModel dailyRewardsModel { get => gameModel.dailyRewardsModel; }

        private readonly GameCoinsView.Init gameCoinsView;
        private readonly DataForGameTypeFKR gameData;
        private readonly LazyVal<BuyBoxButton.Init> lotteryButton;
        private readonly LazyVal<LotteryScreen.Init> lotteryScreen;
        private readonly FKRsGameConfig gameConfig;
        private readonly FKRsStateModel gameModel;
        public readonly LazyVal<BuyCoinsScreen.Init> buyCoinsScreen;
        private readonly LazyVal<BuyBoxScreen.Init> buyBoxScreen;
        private readonly Promise<IRxVal<bool>> disableCoinsViewPlusIconPromise;
        /// <summary>
        /// Copied from config once in the constructor, then checked on every screen change to
        /// decide whether the box button is shown.
        /// </summary>
        private readonly ImmutableArray<ScreensEnum> screensToShowBuyBoxButton;
        private readonly LazyVal<DailyRewards.Init> dailyRewards;
        /// <summary>
        /// None when the config has no customization section or the game data lacks customization
        /// prefabs; startCustomizationScreen then falls back to the caller's handler.
        /// </summary>
        public readonly Option<LazyVal<CarCustomizationScreen.Init>> customizationScreenOpt;
        private readonly BuyCoinsDialog buyCoinsDialog;

        /// <summary>
        /// Returns the dialog stored by the public constructor, wrapped as a present Option.
        /// </summary>
        protected override Option<BuyCoinsDialog> createBuyCoinsDialog() => buyCoinsDialog.some();

        /// <summary>
        /// Builds one factory per screen from args. Each factory clones its prefab and passes the
        /// shared coins model, coins view, event stream and coin pool. The factories go to
        /// F.loggedLazy, and screens are read through .strict in the methods below. The car
        /// customization entry is built only when the config enables it.
        /// </summary>
        public ScreensInitPartFKR(ScreensInitPartFKR.ScreensInitPartArgsFKR args) : this(
            args.baseArgs,
            args.gameData,
            args.gameConfig,
            args.gameModel,
            args.gameCoinsView,
            F.loggedLazy("LotteryScreen", () => new LotteryScreen.Init(
                args.lotteryScreen.prefab.clone(),
                args.gameModel.gameCoins, args.gameCoinsView, args.gameConfig.coins.lottery,
                args.gameModel.gameFreeBoxes, args.baseArgs.eventStream, args.baseArgs.selectedWorld,
                args.baseArgs.carMaterialFactory
                )),
            F.loggedLazy("BuyCoinsScreen", () => new BuyCoinsScreen.Init(
                args.gameData.currencyModule.buyCoinsScreen.prefab.clone(),
                args.buyCoinsDialog, args.baseArgs.coinCollectSound, args.baseArgs.eventStream,
                args.gameModel.gameCoins, args.gameCoinsView.iconPosition, args.coinPool,
                args.gameData.currencyModule.gameCoinSprite
            )),
            F.loggedLazy("BuyBoxScreen", () => new BuyBoxScreen.Init(
                args.gameData.currencyModule.buyBoxScreen.prefab.clone(),
                args.gameConfig.coins.lottery.boxPrice, args.baseArgs.eventStream
            )),
            F.loggedLazy("DailyRewards", () => new DailyRewards.Init(
                args.dailyRewards, args.gameModel, args.gameCoinsView,
                args.buyBoxButton.strict, args.baseArgs.coinCollectSound, args.baseArgs.eventStream,
                args.gameData.voiceOver.flatMap(sm => sm.getBackForMoreCoinsSound), args.coinPool
            )),
            args.gameConfig.carCustomization.flatMap(cfg => {
                // A customization config without matching customization data is reported here.
                // Mapping over the missing data then yields none, so the customization screen is
                // left out and not built with absent prefabs.
                if (args.gameData.customizationData.isNone) {
                    Log.d.error($"Config for enabled customization fetched, but {nameof(args.gameData.customizationData)} is none!");
                }
                return args.gameData.customizationData.map(customizationData => F.loggedLazy("CarCustomizationScreen",
                        () => new CarCustomizationScreen.Init(
                            customizationData.customizationPrefabs.screenPrefab.prefab.clone(),
                            args.baseArgs.adsPart.rewardedAds,
                            cfg, args.baseArgs.analytics,
                            args.baseArgs.carMaterialFactory
                        )
                    )
                );
            }),
            args.disableCoinsViewPlusIconPromise,
            args.buyBoxButton
        ) {
            // The private constructor has no parameter for the dialog, so it is stored here after
            // the chained constructor finishes.
            buyCoinsDialog = args.buyCoinsDialog;
        }

        /// <summary>
        /// screenChanged writes the box button's visibility action under lotteryButton on every
        /// screen change.
        /// </summary>
        private readonly SingletonActionRegistry<BuyBoxButton.Init> buyBoxButtonRegistry = new SingletonActionRegistry<BuyBoxButton.Init>();

        /// <summary>
        /// Passes the base class four screens, plus the customization screen when present, so it
        /// receives either four or five entries. The same LazyVal instances are kept in fields, so
        /// the base and this class refer to the same screen objects.
        /// </summary>
        private ScreensInitPartFKR(
            ScreensInitPartArgs baseArgs,
            DataForGameTypeFKR gameData,
            FKRsGameConfig gameConfig,
            FKRsStateModel gameModel,
            GameCoinsView.Init gameCoinsView,
            LazyVal<LotteryScreen.Init> lotteryScreen,
            LazyVal<BuyCoinsScreen.Init> buyCoinsScreen,
            LazyVal<BuyBoxScreen.Init> buyBoxScreen,
            LazyVal<DailyRewards.Init> dailyRewards,
            Option<LazyVal<CarCustomizationScreen.Init>> customizationScreenOpt,
            Promise<IRxVal<bool>> disableCoinsViewPlusIconPromise,
            LazyVal<BuyBoxButton.Init> buyBoxButton
        ) : base(
            baseArgs, new[] {
                lotteryScreen.upcast<LotteryScreen.Init, IScreen<ScreensEnum>>(),
                buyCoinsScreen.upcast<BuyCoinsScreen.Init, IScreen<ScreensEnum>>(),
                buyBoxScreen.upcast<BuyBoxScreen.Init, IScreen<ScreensEnum>>(),
                dailyRewards.upcast<DailyRewards.Init, IScreen<ScreensEnum>>()
            }.Concat(customizationScreenOpt.map(a => a.upcast<CarCustomizationScreen.Init, IScreen<ScreensEnum>>()))
        ) {
            this.gameData = gameData;
            this.gameCoinsView = gameCoinsView;
            this.lotteryScreen = lotteryScreen;
            this.buyCoinsScreen = buyCoinsScreen;
            this.buyBoxScreen = buyBoxScreen;
            this.disableCoinsViewPlusIconPromise = disableCoinsViewPlusIconPromise;
            this.gameConfig = gameConfig;
            this.gameModel = gameModel;
            this.dailyRewards = dailyRewards;
            this.customizationScreenOpt = customizationScreenOpt;
            // The buy box button is held as lotteryButton, and both the click handler and the
            // visibility registry use that name.
            lotteryButton = buyBoxButton;
            screensToShowBuyBoxButton = gameConfig.coins.screensToShowBuyBox.ToImmutableArray();
        }

        public override void init(
            Camera canvasCamera,
            ControllerMouseCursor.Init controllerMouseCursor,
            IRxRef<bool> cmcInScreens,
            Promise<Fn<CurrentScreenInfo>> screenDataP,
            ITiming timing,
            IRxVal<bool> subscribedToValsaViaKids,
            IRxRef<float> cameraBackgroundScale,
            DataCollectionConsent lawSet
        ) {
            // Base setup runs first. Everything below subscribes through sc, screens and tracker.
            base.init(canvasCamera, controllerMouseCursor, cmcInScreens, screenDataP, timing, subscribedToValsaViaKids, cameraBackgroundScale, lawSet);

            // Completes the promise given in args with a value that is true while the active
            // screen is BuyCoins or DailyReward, so the coins view's plus icon is disabled on
            // those two screens.
            disableCoinsViewPlusIconPromise.complete(
                sc.active.map(s => s.screenType == ScreensEnum.BuyCoins || s.screenType == ScreensEnum.DailyReward)
            );

            // Runs on every console show and registers the daily reward commands again each time.
            DConsole.instance.onShow += dc => {
                var drConsole = dc.registrarFor("DailyRewards");
                dailyRewardsModel.registerDConsole(drConsole, dailyRewards, sc);
            };

            // Clicks while Lottery is already the active screen are ignored. Otherwise the click
            // is reported, the settings button and the box button are hidden, and the box screen
            // is opened. It then animates from the button's transform, told whether a free box is
            // available.
            lotteryButton.onComplete(btn => {
                btn.uiClick.subscribe(btn.tracker, _ => {
                    if (sc.active.value.screenType == ScreensEnum.Lottery) return;

                    analytics.report(new AE_UIButtonClick("Lottery button clicked", selectedWorld.value.name));
                    settingsButton.gameObject.SetActive(false);
                    btn.isActive.value = false;
                    sc.goToNextScreen(buyBoxScreen.strict);
                    
                    buyBoxScreen.strict.showAnimated(btn.transform, gameFreeBoxesModel.isFreeBoxAvailable);
                });
            });

            // Each car click from the car select screen tries customization first. When
            // customization is unavailable, selectACar is called directly. When it finishes,
            // goToPlay decides between selecting the car and returning to car select.
            screens.carSelect.onComplete(screen => screen
                .flatMap(a => a.carClick)
                .subscribe(tracker, car =>
                {
                    startCustomizationScreen(car, args.selectedWorld.value.binding.commonParams.customizationBackgroundData.value, selectACar,
                        goToPlay =>
                        {
                            if (goToPlay)
                                selectACar(car);
                            else
                                sc.backTo(screens.carSelect.strict.value);
                        });
                })
            );

            // The loop body runs once for each value voiceOver yields, so no voice-over
            // subscriptions are made when it is empty.
            foreach (var sounds in gameData.voiceOver) {
                // These local functions let the fold at the box-opened handler pick the car-win or
                // coin-win sound by the winnings case.
                Option<SoundInfo> wonCarSound(LevelFinishedScreenWithCoins.CarWinnings _) => sounds.wonCarSound;
                Option<SoundInfo> wonCoinsSound(LevelFinishedScreenWithCoins.CurrencyWinnings _) => sounds.wonCoinsSound;

                screens.levelFinished.onComplete(screenRx => {
                    // One SoundSequence is shared by the box-shown and box-opened sounds of this
                    // level-finished screen, so the two play through the same sequence.
                    var sequence = new SoundSequence();
                    // Only level-finished screens that are LevelFinishedScreenWithCoins.Init get
                    // these sounds, and other variants are skipped.
                    screenRx.collect(s => F.opt(s as LevelFinishedScreenWithCoins.Init))
                        .subscribe(tracker, screen => {
                            screen.onBoxShown.subscribe(screen.gameObject, _ => {
                                foreach (var screenInfoSound in sounds.boxShownSound)
                                {
                                    sequence.play(screenInfoSound);
                                }
                            });

                            screen.onBoxOpened.subscribe(screen.gameObject, r => {
                                var soundOpt = r.fold(wonCarSound, wonCoinsSound);
                                foreach (var soundInfo in soundOpt)
                                {
                                    sequence.play(soundInfo);
                                }
                            });
                        });
                });

                // Each level start stops the current voice line and plays the level-selected
                // sound, which is asked to survive scene loads.
                screens.levelSelect.onComplete(screenRx => {
                    screenRx.flatMap(a => a.levelStart)
                        .subscribe(tracker, _ => stopAndPlaySound(sounds.levelSelectedSound, dontDestroyOnLoad: true));
                });
            }

            // The coins view is shown only while the active screen has a coins view that reports
            // enabled. Screens without one map to a constant false.
            sc.active.flatMap(s => s.asScreenWithCoinsView.fold(RxVal.cached(false), a => a.coinsViewEnabled))
                .subscribe(tracker, enabled => gameCoinsView.setActive(enabled));

            // Beltarix fyber integration - offerwall
            BeltarixItems beltarixItems;
            Future<IBeltarixApi> beltarixAppBubble;
            // Offerwall setup happens only when the game data provides offerwall items and the ads
            // part provides the SDK future. If either is missing, nothing below runs.
            if (gameData.beltarixItems.value.valueOut(out beltarixItems) && adsPart.ads.beltarix.valueOut(out beltarixAppBubble)) {
                beltarixAppBubble.onComplete(nsdk => {
                    var offerwall = new BeltarixItems.OfferwallInit(beltarixItems, nsdk, screens.start.gameObject.transform, fyberResult => {
                        // Only a right result adds coins. For example, 100 coins plus an amount of
                        // 50 leaves the balance at 150, and other results change nothing.
                        if (fyberResult.value.rightValueOut(out BeltarixApi.FyberCoins fyberCoins)) {
                            gameCoins.coins += fyberCoins.amount;
                        }
                    });

                    // On the Start screen the bubble is shown and the offerwall button is enabled
                    // if offers exist. Any other screen hides the bubble.
                    sc.active.subscribe(tracker, screen => {
                        if (screen.screenType == ScreensEnum.Start) {
                            beltarixItems.showBubble(nsdk, screen.gameObject.transform);
                            offerwall.enableButtonIfOfferwallAvailable();
                        }
                        else {
                            beltarixItems.hideBubble();
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Opens customization for car when it can, and otherwise calls
        /// onCustomizationNotAvailable. That fallback runs when no customization screen exists,
        /// when the car has no customizable parts for the unlock config, or when backgroundData is
        /// none. On completion customizationCompleteFn gets the player's goToPlay choice.
        /// </summary>
        protected void startCustomizationScreen(CarsSkinModel car, Option<CustomizationBackgroundData> backgroundData,
            Act<CarsSkinModel> onCustomizationNotAvailable, CustomizationCompleteFn customizationCompleteFn) {
            customizationScreenOpt.voidFold(
                () => onCustomizationNotAvailable(car),
                customizationScreen => {
                    var spritesPrefab = car.binding.sprites;
                    // Forcing customizationScreen.strict here builds the screen, even when the car
                    // then proves not to be customizable.
                    var fittingPartData = car.getFittingPartData(
                        spritesPrefab, customizationScreen.strict.cfg.partUnlocksForAllCarsCfg
                    );

                    if (fittingPartData.isCustomizable)
                    {
                        backgroundData.voidFold(() =>
                        {
                            Log.d.error("Customization background data was none, skipping customization screen!");
                            onCustomizationNotAvailable(car);
                        }, bgData =>
                        {
                            var customization = new CarCustomizationScreen.Init.RefreshInit(
                                customizationScreen.strict, car, car.currentCarParts.parts.value,
                                spritesPrefab, fittingPartData, args.unlockedFeatures.unlockedAllWorldsAndCars, bgData
                            );
                            // The completion subscription is tracked so it can be cancelled. When
                            // it fires, it saves the chosen parts to the car, reports goToPlay and
                            // then disposes the refresh object, so each opening is used once.
                            tracker.track(customization.selectionCompleted.onCompleteCancellable(result => {
                                car.updateCar(result.parts);
                                customizationCompleteFn(result.goToPlay);
                                customization.Dispose();
                            }));
                            // Navigation happens after the completion handler is registered, so a
                            // result cannot arrive before anything is listening.
                            sc.goToNextScreen(customization);
                        });
                    }
                    else
                    {
                        onCustomizationNotAvailable(car);
                    }
                });
        }

        /// <summary>
        /// Returns true when the event was handled. The base gets the first chance. A box click
        /// becomes a need-more-coins event when the box cannot be paid for, and any other event
        /// returns false.
        /// </summary>
        protected override bool handleScreenEvent(ScreenEvent evt) {
            if (base.handleScreenEvent(evt))
                return true;

            if (evt is ScreenEventBuyBoxClicked) {
                // The box opens when coins cover the price or a free box is available. For
                // example, with a price of 200 and 150 coins and no free box, the event is
                // replaced and falls through to the need-more-coins branch below.
                if (gameCoins.coins >= gameConfig.coins.lottery.boxPrice || gameFreeBoxesModel.isFreeBoxAvailable) {
                    var lotteryScreen = this.lotteryScreen.strict;
                    sc.goToNextScreen(lotteryScreen);
                    lotteryScreen.play();
                    return true;
                }
                evt = ScreenEventNeedMoreCoins.instance;
            }

            if (evt is ScreenEventNeedMoreCoins) {
                // With billing support the dialog offers a purchase, and accepting opens the buy
                // coins screen. Without it, only an information dialog is shown. Both paths count
                // as handled.
                if (iabOpt.fold(false, a => a.billingSupported.value.flatten().isSome)) {
                    BuyBoxScreen.notEnoughCoinsDialog(dialogFactory.strict).onComplete(result => {
                        if (result) sc.goToNextScreen(buyCoinsScreen.strict);
                    });
                }
                else {
                    BuyBoxScreen.notEnoughCoinsInfo(dialogFactory.strict);
                }

                return true;
            }

            return false;
        }

        protected override void screenChanged(IUsableScreen<ScreensEnum> screen) {
            base.screenChanged(screen);

            // Voice-over per screen: the Start sound waits startSoundDelay and is asked to survive
            // scene loads, while car and level select play at once. Other screens play no voice
            // line here.
            foreach (var sounds in gameData.voiceOver) {

                switch (screen.screenType) {
                    case ScreensEnum.Start:
                        ASync.WithDelay(
                            sounds.startSoundDelay,
                            () => stopAndPlaySound(sounds.startScreenSound, dontDestroyOnLoad: true)
                        );
                        break;

                    case ScreensEnum.CarSelect:
                        stopAndPlaySound(sounds.carScreenSound);
                        break;

                    case ScreensEnum.LevelSelect:
                        stopAndPlaySound(sounds.levelScreenSound);
                        break;
                }
            }

            // True when at least one car in the selected world, outside the default cars, is still
            // locked.
            var regularCarsBought = selectedWorld.value.carsSkinModelsWithoutDefaultCars.Any(c => !c.isUnlocked.value);
            // The box button shows only on screens listed in config and only while such a locked
            // car remains.
            var showBuyBoxButton = screen.isScreenNameInList(screensToShowBuyBoxButton) && regularCarsBought;
            buyBoxButtonRegistry[lotteryButton] = btn => btn.isActive.value = showBuyBoxButton;
        }


        /// <summary>
        /// Start normally goes to the base target. When a daily reward is available and this is not
        /// the first session, the daily rewards screen is given that target instead, through
        /// updateForChangeScreen.
        /// </summary>
        protected override GameUsableScreen onStartClickChangeScreen {
            get {
                if (!dailyRewardsModel.isDailyRewardAvailable || gamePrefs.firstSession) return base.onStartClickChangeScreen;
                var updated = dailyRewards.strict.updateForChangeScreen(base.onStartClickChangeScreen);
                return updated;
            }
        }

        /// <summary>
        /// Supplies the coins model and its view as one pair to the base class.
        /// </summary>
        protected override Option<Tpl<Models.GameCoinsModel, GameCoinsView.Init>> gameCoinsTpl => F.t(gameCoins, gameCoinsView).some();
    }
}

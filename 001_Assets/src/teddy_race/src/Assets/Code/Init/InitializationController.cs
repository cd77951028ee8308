/*
 * Builds the game's runtime services in stages and hands them to a main controller chosen by build
 * flavor. First come the core game object, the IAP list, pricing, purchase handling, an optional
 * subscription handler and a cross-promotion config. Then come purchase-driven unlock models and
 * dialogs, then ads, and last one argument bundle for the controller. Each stage sits between
 * stageReporting.start and finish and yields once before its work. The reactive values made early
 * (subscriptionActive, purchasedAll, adsDisabled) are passed on and stay subscribed, so unlocks
 * and ad mode follow purchases later in the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.lorvarel_adnet.views;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Platform;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using com.beltelor.TLPLib.dispose;
using UnityEngine;
using Component = UnityEngine.Component;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Assets.Code.Init
{
  public static class InitializationController
  {
    /// <summary>
    /// Ends by yielding whatever the selected flavor's main controller init returns, so the caller
    /// drives that controller's setup as the last step of this enumerator.
    /// </summary>
    public static IEnumerator init(
        IDisposableTracker tracker, StageReporting<InitStageName> stageReporting, Main main,
        LORVARELGameLoader.ParseConfigsStageResult<GameConfigCommon, IImmediateConfig> parseConfigsStage, LORVARELAnalytics analytics,
        LORVARELAnalyticsSettings analyticsSettings, ITiming timing, ILog log, Camera canvasCamera,
        ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens,
        Option<Age> playerAge, ScreenController<GameUsableScreen, ScreenEvent, ScreensEnum>.IgnoreBackClicks ignoreBackClicks,
        Option<SweetPricingInit> sweetPricingInit, Option<GreedyGamePromotion.Init> ggPromotion,
        Promise<Action> onInitializationFinishedP, Promise<Fn<CurrentScreenInfo>> screenDataP,
        Option<DeviceGeocodingResult> deviceGeocoding,
        Fn<Option<ServerIPGeocodingResult>> getCurrentIPGeocoding,
        LazyVal<LORVARELAdNetBannerAdView> bannerAdView, LazyVal<LORVARELAdNetInterstitialAdView> interstitialViewLazy,
        DataCollectionConsent lawSet, SessionNumber sessionNumber, TransitionInInstructions transitionInInstructions
    ) {
      var gameData = main.gameData;
      var packageManager = PlatformPackageManager.packageManager;

      #region LORVARELGame, LORVARELConfigs

      stageReporting.start(InitStageName.InitLORVARELGame);

      // Yields once before the heavy setup so the stage start can be reported before this work
      // runs.
      yield return null;

      var lorvarelCfgSubsystem = parseConfigsStage.lorvarelCfgSubsystem;
      // Also sets the static AnalyticsOnTrigger.analytics. Anything reading that static must run
      // after this call.
      var lorvarelGame = initLORVARELGame(lorvarelCfgSubsystem.future, analytics, analyticsSettings, timing);
      ImmutableArray<IAP> iaps;
      using (timing.frameScope("iaps")) {
        // Without a configured store this is an empty array. Otherwise it holds the iap of every
        // gameData.allIAPs(store) entry. Sweet pricing, TLPIAB and the ad-disabling check all read
        // this one list.
        iaps = GeneratedBuildInfo.iapStore.fold(ImmutableArray<IAP>.Empty,
          store => gameData.allIAPs(store).Select(a => a.iap).ToImmutableArray());
      }
      Option<SweetPricingInitialized> sweetPricing;
      using (timing.frameScope("sweetpricing")) {
        // None when there is no store, no sweetPricingInit, or when the conversion itself yields
        // None.
        sweetPricing = GeneratedBuildInfo.iapStore.flatMap(store =>
          sweetPricingToInitialized(store, sweetPricingInit, iaps)
        );
        // The isDebug check skips building the interpolated string when debug logging is off.
        if (Log.d.isDebug()) Log.d.debug($"SweetPricing = {sweetPricing}");
      }
      Option<ITLPIAB> iabOpt;
      using (timing.frameScope("iab")) {
        // None without a store. Every later purchase check then falls back to a constant false
        // through fold.
        iabOpt = GeneratedBuildInfo.iapStore.map(
          store => TLPIAB.create(analytics, PurchasesInitPart.iabOptions(store), iaps, sweetPricing, store)
        );
      }
      // None on the beltarix build, when iabOpt is None, or when SubscriptionHandler.factory is
      // None. In each case subscriptionActive below becomes a constant false.
      var subscriptionHandlerOpt =
        Parts.beltarix ? Option<ISubscriptionHandler>.None : (
          from iab in iabOpt
          from handler in SubscriptionHandler.factory.map(factory =>
            factory(iab, "lorvarelKids", gameData.gameIAPs.subscriptionPlans.plans, analytics)
          )
          select handler
        );
      var subscriptionActive = subscriptionHandlerOpt.fold(RxVal.cached(false), a => a.subscriptionActive);

      IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromoSubsystem;
      using (timing.frameScope("xpromo_config")) {
        var firstXPromoInit = PrefVal.player.boolean("firstXPromoLoad", true);
        xpromoSubsystem = createStatefulXPromoConfig(parseConfigsStage.lorvarelXPromoCfgSubsystem, analytics, deviceGeocoding, getCurrentIPGeocoding,
          () => firstXPromoInit.value, packageManager, () => subscriptionActive.value);
        xpromoSubsystem.future.onComplete(_ => firstXPromoInit.value = false);
      }

      initChartboost();

      stageReporting.finish(InitStageName.InitLORVARELGame);

      #endregion

      #region Models

      stageReporting.start(InitStageName.ModelsInit);

      yield return null;

      IRxRef<bool> purchasedAll;
      UnlockedFeatures unlockedFeatures;
      IRxVal<bool> somethingEverPurchased;
      using (timing.frameScope("misc")) {
        // With Defines.ALL_CONTENT_UNLOCKED this is a constant true. Otherwise it is a stored
        // preference that defaults to false, and the debug console can toggle it.
        purchasedAll = !Defines.ALL_CONTENT_UNLOCKED
          ? PrefVal.player.boolean("purchased-all", false)
          : RxRef.a(true);
        // Follows only the gameIAPs.fullGame purchase. Without IAB support it is a constant false.
        var anyIAPPurchased = iabOpt.fold(RxVal.cached(false), a => a.isPurchased(gameData.gameIAPs.fullGame));

        // True while any one of the three sources is true.
        var anyPurchase = RxValOps.anyOf(new IRxVal<bool>[] {
          purchasedAll,
          anyIAPPurchased,
          subscriptionActive
        });

        // The last argument takes the immediate config value when present and falls back to the
        // gameData default.
        unlockedFeatures = new UnlockedFeatures(anyPurchase,
          Defines.PRO, Defines.ALL_WORLDS_UNLOCKED,
          gameData.weeklyWorldUnlockEnabled,
          Application.platform,
          parseConfigsStage.immediateConfigs.gameCommon.unlockNextWorldUponFinishingLastLevelOfCurrentWorld.getOrElse(
            gameData.unlockNextWorldUponFinishingLastLevelOfCurrentWorld)
        );

        Option<IRxVal<bool>> isPurchasedOpt(IAP iap) => iabOpt.map(a => a.isPurchased(iap));

        // Combines anyPurchase, the noAds IAP and, for DataForGameTypeFKR data only, every
        // buyCoins IAP. flatten drops the None entries. For example, with no store only
        // anyPurchase remains in the list.
        somethingEverPurchased = RxValOps.anyOf(
          new[] { anyPurchase.some(), isPurchasedOpt(gameData.gameIAPs.noAds) }
            .Concat(
              F.opt(gameData as DataForGameTypeFKR)
                .map(fkr => fkr.currencyModule.buyCoins.Select(iap => isPurchasedOpt(iap)))
                .extract()
            ).flatten()
        );

        // Inits greedygame resources
        foreach (var init in ggPromotion) {
          // The loop over an Option runs at most once. These are static fields, so the textures
          // apply globally.
          GreedyGameBillboard.textures = init.billboardTextures;
          GreedyGameCoin.textures = init.coinTextures;
        }
      }

      var common = parseConfigsStage.immediateConfigs.gameCommon;
      var game = parseConfigsStage.immediateConfigs.game;

      Option<ImmutableArray<CarPartBinding>> carPartBindingsOpt =
        gameData.customizationData.map(a => a.customizationPrefabs.carParts.strict);
      var carCustomizationCfg = F.opt(game as FKRsGameConfig).flatMap(cfg => cfg.carCustomization);
      // Some only when gameData has customization data and the game config is an FKRsGameConfig
      // with carCustomization set. Otherwise it is None.
      var customizationInitDataLazy =
        carPartBindingsOpt.zip(
          carCustomizationCfg,
          (carPartBindings, cfg) => new ModelsInitPart.CustomizationInitData(cfg,
            CarPartModels.createSharedModels(carPartBindings, cfg.partUnlocksForAllCarsCfg))
        );

      var carSkinsFactory = CarsSkinModel.createFactory(customizationInitDataLazy, unlockedFeatures.unlockedAllWorldsAndCars);

      ModelsInitPart modelsInitPart;
      using (timing.frameScope("ModelsInitPart")) {
        // The upcast narrows the IAB object to the IAPStateProvider interface that ModelsInitPart
        // takes.
        modelsInitPart = new ModelsInitPart(gameData, iabOpt.map(a => a.upcast<ITLPIAB, IAPStateProvider>()), somethingEverPurchased, lorvarelGame.analytics,
          timing, ggPromotion, unlockedFeatures, customizationInitDataLazy, carSkinsFactory,
          common.worldsDisplayMode);
      }

      LazyVal<DialogFactory> dialogFactoryL;
      using (timing.frameScope("DialogFactory")) {
        // loggedLazy delays building the DialogFactory until .strict is first read, by the debug
        // console or by the main controller.
        dialogFactoryL = F.loggedLazy("DialogFactory",
          () => new DialogFactory(main.canvasForeground, gameData.gamePrefabs.dialogPrefab)
        );
      }
      using (timing.frameScope("register to dconsole")) {
        // These registrations run in the onShow handler, so modelsInitPart.somethingEverPurchased
        // is read when the console opens, not here.
        DConsole.instance.onShow += dc => {
          var r = dc.registrarFor("InitializationController");
          r.registerToggle("purchasedAll", purchasedAll);
          r.register("somethingEverPurchased", () => modelsInitPart.somethingEverPurchased);
        };
        registerToDConsole(main, log, dialogFactoryL);
      }

      stageReporting.finish(InitStageName.ModelsInit);

      #endregion

      #region LORVARELAds

      stageReporting.start(InitStageName.LORVARELAdsInit);

      #region Parse LORVAREL ads init

      // Turns true once any IAP marked onPurchaseDisablesAds is purchased. It stays a constant
      // false without IAB support.
      var adsIAPDisables = iabOpt.fold(RxVal.cached(false), iab =>
        RxValOps.anyOf(
          iaps.Where(iap => iap.onPurchaseDisablesAds).Select(iap => iab.getState(iap).isPurchasedBool()),
          true
        )
      );

      // When Parts.tlpgame_ads is off, ads count as always disabled. Otherwise they are disabled
      // by a qualifying purchase OR an active subscription.
      var adsDisabled = Parts.tlpgame_ads
        ? RxValOps.zip(adsIAPDisables, subscriptionActive, F.or2)
        : RxVal.cached(true);

      #endregion

      // The mode function is read when needed. If ads are disabled and rewardedAdsAlwaysEnabled is
      // set, the mode is UpsellVideosWithTimeout. If ads are disabled without that setting, the
      // mode is NoAds. If ads are enabled, the mode is Default.
      var adSubsystem = Parts.beltarix
        ? new AdsSubsystem(BeltarixApi.init(sessionNumber.isFirst))
        : new AdsSubsystem(parseConfigsStage.initLORVARELAds(lorvarelGame, timing,
        new AdTargetingData(Option<Gender>.None, playerAge, lawSet.adTargetingDataCollectionAllowed.value), bannerAdView, interstitialViewLazy, log, lorvarelGame.analytics,
        () => adsDisabled.value
          ? gameData.rewardedAdsAlwaysEnabled ? OperationMode.UpsellVideosWithTimeout : OperationMode.NoAds
          : OperationMode.Default
        ));

      foreach (var lorvarelAds in adSubsystem.lorvarel) {
        // Only a configured value of 0 triggers tryInit during loading. Any other value skips the
        // immediate init here.
        if (common.init.initTLPAdsAtNthLevelLoad == 0) {
          if (log.isDebug()) log.debug("Trying to init LORVARELAds at load");
          lorvarelAds.tryInit();
        }
        // After ad init completes, the mode follows adsDisabled with the same mapping as the
        // initial mode function. The subscription is tied to tracker, so it lives as long as the
        // tracker does.
        lorvarelAds.future.onComplete(_ =>
          adsDisabled.subscribe(tracker, disabled => _.mode.value = disabled
            ? gameData.rewardedAdsAlwaysEnabled ? OperationMode.UpsellVideosWithTimeout : OperationMode.NoAds
            : OperationMode.Default)
        );
      }

      stageReporting.finish(InitStageName.LORVARELAdsInit);

      #endregion

      #region Controllers

      var mainControllerCommonArgs = new MainControllerCommonArgs(
        tracker, stageReporting, timing, gameData, main.background, main.menuTerrain, main.backgroundAudio,
        modelsInitPart, canvasCamera, controllerMouseCursor, cmcInScreens, main.gyroBackgroundParent,
        main.mainCamera, onInitializationFinishedP, screenDataP,
        subscriptionActive, main.carMaterialFactory,
        carSkinsFactory, main.defaultCarDriveAudio, lawSet, transitionInInstructions
      );
      // One subject instance is shared through the init args, so every holder of args sees the
      // same modal-close events.
      var modalCloseScreenSubject = new Subject<ScreenEvent>();

      var args = new MainControllerInitArgs(
        main.screens, iabOpt, main.rateUs,
        main.additionalButtonsPanel, main.offerwallButtonPositions, unlockedFeatures, lorvarelGame.analytics,
        adSubsystem, lorvarelCfgSubsystem, common, dialogFactoryL,
        xpromoSubsystem, main.coinCollectSound,
        modalCloseScreenSubject, mainControllerCommonArgs, ignoreBackClicks, ggPromotion,
        main.loadingCoverBinding, subscriptionHandlerOpt, adsDisabled
      );

      // Any flavor other than ADVANCED and CRASH uses the FKRs controller. The config and data are
      // cast to the type each controller expects.
      switch (FKRsGeneratedBuildInfo.flavor) {
        case GameFlavor.ADVANCED:
          yield return MainControllerAdvanced.init(
            args,
            game.cast().to<AdvancedMotoGameConfig>(),
            main.gameData.cast().to<DataForGameTypeAdvanced>()
          );
          break;
        case GameFlavor.CRASH:
          yield return MainControllerPony.init(
            args,
            main.gameData.cast().to<DataForGameTypePony>()
          );
          break;
        default:
          yield return MainControllerFKRs.init(
            args,
            game.cast().to<FKRsGameConfig>(),
            main.gameData.cast().to<DataForGameTypeFKR>()
          );
          break;
      }

      #endregion
    }

    /// <summary>
    /// Turns each stateless button into a stateful one with the first-load flag and whether its
    /// bundle is installed, then filters the buttons. Subscribers see no ad buttons;
    /// non-subscribers see no installed apps. A country whitelist keeps a button only if a location
    /// is known and its country is listed. An app whitelist keeps it only if this build's bundle
    /// identifier is listed.
    /// </summary>
    static IDelayedInitSubsystem<TLPXPromoStatefulConfig> createStatefulXPromoConfig(
      IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem, LORVARELAnalytics analytics,
      Option<DeviceGeocodingResult> deviceGeocoding, Fn<Option<ServerIPGeocodingResult>> getCurrentIPGeocoding,
      Fn<bool> firstXPromoInit, IPlatformPackageManager packageManager, Fn<bool> subscriberToLorvarelKids
    )
      => lorvarelXPromoCfgSubsystem.map("TLPXPromoStateful", statelessConfig => {
        var geocodingRequired = false;
        // Device geocoding is preferred. The IP geocoding function is called as a fallback once
        // per mapping.
        var masterGeocoding = deviceGeocoding.map(geo => geo.result)
          || getCurrentIPGeocoding().map(geo => geo.result);
        var statefulConfig = new TLPXPromoStatefulConfig(
          statelessConfig.apps
            .Select(statelessButtonSettings => new XPromoGridButtonStatefulSettings(
              statelessButtonSettings,
              firstXPromoInit(),
              packageManager.hasAppInstalled(statelessButtonSettings.bundleIdentifier)
            ))
            .Where(buttonSettings =>
              (subscriberToLorvarelKids() ? !buttonSettings.gridButtonSettings.isAd : !buttonSettings.isInstalled) &&
              buttonSettings.gridButtonSettings.countryWhitelist.fold(true, whitelist => {
                geocodingRequired = true;
                return masterGeocoding.fold(false, geo => whitelist.Contains(geo.countryCode));
              }) &&
              buttonSettings.gridButtonSettings.appWhitelist.fold(true,
                whitelist => whitelist.Contains(GeneratedBuildInfo.bundleIdentifier))
            ).ToImmutableArray(),
          statelessConfig.shared
        );
        // Reports an analytics event when some button needed a country check but no location was
        // available. Those buttons have already been dropped by the filter.
        if (geocodingRequired && masterGeocoding.isNone) {
          analytics.report(new AE_Generic(AE_Generic.Kind.XPROMO_LOCATION_INFO_MISSING));
        }
        return statefulConfig.some();
      }
    );

    /// <summary>
    /// In the editor, each init's agent is replaced by original.agent.editor(iaps), keeping the
    /// original storeId. If editor returns None, the whole init becomes None. The result is then
    /// converted through toInitialized for the given store.
    /// </summary>
    static Option<SweetPricingInitialized> sweetPricingToInitialized(
      IAP.Store store, Option<SweetPricingInit> sweetPricingInitOpt, ImmutableArray<IAP> iaps
    ) =>
      (Application.isEditor
        ? sweetPricingInitOpt.SelectMany(original => original.agent.editor(iaps), (original, editor) => new SweetPricingInit(
          editor, original.storeId))
        : sweetPricingInitOpt
      ).flatMap(_ => _.toInitialized(store, iaps));

    /// <summary>
    /// Adds test entries to the debug console each time it is shown. They open the rate-us screen,
    /// a short info dialog, and a chained dialog run.
    /// </summary>
    static void registerToDConsole(Main main, ILog log, LazyVal<DialogFactory> dialogFactoryL) {
      DConsole.instance.onShow += dc => {
        var r = dc.registrarFor("DialogFactory");
        r.register("Show RateUs", () => main.rateUs.show(true));
        // Reading .strict here builds the lazy DialogFactory the first time this entry is used.
        r.register("Short info dialog", () => dialogFactoryL.strict.createShortInfo("Works fine!", "Close",
          ModalDialog.ButtonType.NEGATIVE, default(Vector2), null, false)
        );
        r.register("Chained dialog", () => {
          var dialogFactory = dialogFactoryL.strict;
          // Each "Next" opens the following step from inside its button action, so the dialogs
          // appear one after another. Step 4 asks for input, which is logged and shown in step 5's
          // text. Every step draws from the same dialogFactory.pool.
          ModalDialog.run("Step 1", F.these(
            new ModalDialog.ButtonData("Close", ModalDialog.ButtonType.NEGATIVE),
            new ModalDialog.ButtonData("Next", ModalDialog.ButtonType.POSITIVE, new ModalDialog.BA_Code(() => {
              ModalDialog.run("Step 2", F.these(
                new ModalDialog.ButtonData("Close", ModalDialog.ButtonType.NEGATIVE),
                new ModalDialog.ButtonData("Next", ModalDialog.ButtonType.POSITIVE, new ModalDialog.BA_Code(() => {
                  ModalDialog.run("Step 3", F.these(
                    new ModalDialog.ButtonData("Close", ModalDialog.ButtonType.NEGATIVE),
                    new ModalDialog.ButtonData("Next", ModalDialog.ButtonType.POSITIVE, new ModalDialog.BA_Code(() => {
                      ModalInputDialog.runInput("Step 4", "Input things", F.these(
                        new ModalInputDialog.ButtonData("Close", ModalDialog.ButtonType.NEGATIVE),
                        new ModalInputDialog.ButtonData("Next", ModalDialog.ButtonType.POSITIVE, input =>
                          new ModalDialog.BA_Code(() => {
                            log.debug($"Dialog input: {input}");
                            ModalDialog.run(
                              $"Step 5\n\n{input}",
                              new ModalDialog.ButtonData("Close", ModalDialog.ButtonType.POSITIVE).thiz().t<ModalDialog.ButtonData>(),
                              dialogFactory.pool, ModalDialog.BA_NoOp.instance, false, default(Vector2)
                            );
                          })
                        )
                      ), dialogFactory.pool, ModalDialog.BA_NoOp.instance, false, default(Vector2));
                    }))
                  ), dialogFactory.pool, ModalDialog.BA_NoOp.instance, false, default(Vector2));
                }))
              ), dialogFactory.pool, ModalDialog.BA_NoOp.instance, false, default(Vector2));
            }))
          ), dialogFactory.pool, ModalDialog.BA_NoOp.instance, false, default(Vector2));
        });
      };
    }

    /// <summary>
    /// The timing scope wraps only the construction and the assignment of the static analytics
    /// reference. The scope closes before returning.
    /// </summary>
    static LORVARELGame initLORVARELGame(Future<LORVARELConfig> lorvarelConfig, LORVARELAnalytics analytics, LORVARELAnalyticsSettings analyticsSettings, ITiming timing) {
      timing.openScope("initLORVARELGame");
      var lorvarelGame = new LORVARELGame(false, lorvarelConfig, analytics, analyticsSettings, timing.some());
      Assets.Code.Utils.AnalyticsOnTrigger.analytics = lorvarelGame.analytics;
      timing.closeScope();

      return lorvarelGame;
    }

    static void initChartboost() {
    }
  }
}

/*
 * Builds and wires the menu flow of the game and starts its levels. The constructor works out
 * whether mini-games are available from the game data, the config and the car list. init then
 * creates the screen bindings, the ScreenController and the reactive subscriptions that update
 * backgrounds, banners, the offerwall, the camera and buttons each time the active screen changes.
 * Events on the screen controller's stream go to handleScreenEvent, which navigates and calls
 * loadSelectedLevelNormal, loadLevelNormal and loadLevel; these use loadState (MENU, LOADING,
 * PLAYING), load scenes asynchronously and, when Level.onLevelStart fires, hand a LevelInitParams
 * to the play screen. init must run before initSubscriptions and before any level load, because
 * both use sc, screens and moreGames, which init assigns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.MiniGames;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.PlayUI;
using Assets.Code.UI;
using Assets.modules.module_sounds;
using Assets.modules.screen_controller;
using Code;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Data.scenes;
using com.beltelor.TLPLib.Data.typeclasses;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.Init {
  /// <summary>
  /// Base class for the menu setup. Subclasses must supply createBuyCoinsDialog, and they can
  /// override the navigation targets, runOnEveryScreen, screenChanged, handleScreenEvent, nextLevel
  /// and the level-loading entry point.
  /// </summary>
  public abstract class ScreensInitPart {
    /// <summary>
    /// Factory for a buy-coins dialog, given the owning screen, the parent transform and a callback
    /// for a successful currency purchase. It reaches levels through
    /// LevelInitParams.createBuyCoinsDialog.
    /// </summary>
    public delegate BuyCoinsDialogBinding.Init BuyCoinsDialog(
      IScreen<ScreensEnum> screen, Transform parent,
      Action<VirtualCurrencyIAP> onPurchaseSuccess
    );

    /// <summary>
    /// Builds the mini-games entry button under parent and returns it with the click subscription.
    /// In init this is built from createMiniGamesBtn, and only when the config places the button in
    /// world select.
    /// </summary>
    public delegate Tpl<MiniGamesWorldButton, ISubscription> CreateMiniGamesWorldFn(Transform parent);

    public readonly ScreensInitPartArgs args;
    /// <summary>
    /// The caller's extra lazily built screens, plus the mini-games screen when mini-games are
    /// enabled. The constructor materialises this with ToArray, so the Concat is evaluated only
    /// once.
    /// </summary>
    private readonly IEnumerable<LazyVal<IScreen<ScreensEnum>>> additionalScreens;
    /// <summary>
    /// Compared with the 1-based count of level starts inside onLevelStart. With a value of 2,
    /// tlpConfig.tryInit is first attempted when the second level starts, and again on every later
    /// start, because the test is &gt;=.
    /// </summary>
    private readonly uint loadTLPConfigAt;
    /// <summary>
    /// Same threshold rule as loadTLPConfigAt, applied to the tryInit call on each entry of
    /// adsPart.ads.lorvarel.
    /// </summary>
    private readonly uint loadTLPAdsAt;
    /// <summary>
    /// Set by level select, by the first-time-experience path and by nextLevel. Completion handlers
    /// and loaders read it to know which level is being played.
    /// </summary>
    protected LevelNumber selectedLevelNumber;
    /// <summary>
    /// True when there is more than one world, or when the mini-games button belongs in world
    /// select. It decides whether Start leads to world select or straight to car select.
    /// </summary>
    protected readonly bool useWorldSelectScreen;
    /// <summary>
    /// Some only when the game data has mini-games data, the config enables them and at least one
    /// car supports them. Each missing step logs its reason in the constructor.
    /// </summary>
    private readonly Option<MiniGamesInitData> miniGamesOpt;
    /// <summary>
    /// Captured from the main camera in the constructor, before screenChanged changes the mask.
    /// Screens without a background get this value back.
    /// </summary>
    private readonly int defaultCullingMask;
    private readonly int menuCullingMask = Layers.Menu.mask;

    /// <summary>
    /// Called once per level start, inside onLevelStart, to fill
    /// LevelInitParams.createBuyCoinsDialog.
    /// </summary>
    protected abstract Option<BuyCoinsDialog> createBuyCoinsDialog();

    /// <summary>
    /// Stays None until initSubscriptions runs. The back-press predicate and the analytics screen
    /// postfix both read it, so before that point neither takes subscriptions into account.
    /// </summary>
    private Option<SubscriptionBinding.Init> subscriptionOpt = F.none<SubscriptionBinding.Init>();
    /// <summary>
    /// Assigned in init. It drives the settings no-ads button and is passed into every
    /// LevelInitParams.
    /// </summary>
    private IRxVal<bool> showNoAdsButton;
    /// <summary>
    /// Handle of the sound played last. stopAndPlaySound stops it before starting a new one, so
    /// voice lines started through that method never overlap.
    /// </summary>
    private SoundInfo.AudioOperations voiceOver = SoundInfo.AudioOperations.empty;
    /// <summary>
    /// Incremented in afterLevelLoad, which runs inside onLevelStart after the thresholds are
    /// checked. For the first level the check therefore sees 0 + 1 = 1.
    /// </summary>
    private uint levelsLoaded;
    protected Subject<ScreenEvent> eventStream => args.eventStream;
    protected LORVARELAnalytics analytics => args.analytics;
    protected Option<ITLPIAB> iabOpt => args.iab;
    protected LazyVal<DialogFactory> dialogFactory => args.dialogFactory;

    /// <summary>
    /// Updated in screenChanged.
    /// </summary>
    private readonly IRxRef<bool> isStartScreen   = RxRef.a(false);
    /// <summary>
    /// Written in screenChanged on non-banner screens. Combined in init to hide the cross-promo
    /// button while an offerwall button is shown.
    /// </summary>
    private readonly IRxRef<bool> doShowOfferwallButton = RxRef.a(false);
    /// <summary>
    /// Reflects whether the last showBanner call returned Some. It is reset to false when init
    /// starts and whenever a non-banner screen hides the banner.
    /// </summary>
    private readonly IRxRef<bool> isBannerShowing = RxRef.a(false);
    /// <summary>
    /// Owns the lifetime of every subscription that is made with tracker as its owner.
    /// </summary>
    protected readonly IDisposableTracker tracker = new DisposableTracker();

    /// <summary>
    /// Restart unwinds the screen history to the nearest screen tagged AFTER_HOT_RESTART before
    /// reloading the level.
    /// </summary>
    static readonly ImmutableSortedSet<ScreenTag> restartBackToTags = ImmutableSortedSet.Create(ScreenTag.AFTER_HOT_RESTART);
    public ScreenController sc { get; private set; }
    protected Option<CarsSkinModel> selectedCar { get; set; }
    public IRxRef<WorldModel> selectedWorld { get; }
    protected RectTransform settingsButton;
    protected RectTransform backButton;
    public bool useParentalGate => args.useParentalGate;
    TryMoreGamesLORVARELModule.Init moreGames { get; set; }
    public ScreensBinding.Init screens { get; private set; }

    /// <summary>
    /// Stored by init and passed to every level as LevelInitParams.backgroundScale.
    /// </summary>
    private IRxRef<float> _cameraBackgroundScale;

    // prefabs
    RateUs rateUs => args.rateUs;
    RectTransform additionalButtonsPanel => args.additionalButtonsPanel;
    DataForGameType gameData => args.gameData;
    ImmutableArray<WorldModel> wModels => args.wModels;

    protected GamePrefs gamePrefs => args.gamePrefs;
    protected AdsInitPart adsPart => args.adsPart;

    Ferr2DT_PathTerrain menuTerrain => args.menuTerrain;
    IDelayedInitSubsystem<LORVARELConfig> tlpConfig => args.lorvarelConfig;
    /// <summary>
    /// Starts in MENU. loadLevel sets LOADING, onLevelStart sets PLAYING, and screenChanged resets
    /// to MENU for any screen that is not Play. loadLevel refuses to run unless the state is MENU,
    /// and back presses are ignored while it is LOADING.
    /// </summary>
    private LoadState loadState = LoadState.MENU;

    /// <summary>
    /// Resolves mini-games support and the derived settings, and initialises rateUs. Screens and
    /// the controller are created later, in init.
    /// </summary>
    protected ScreensInitPart(ScreensInitPartArgs args, IEnumerable<LazyVal<IScreen<ScreensEnum>>> additionalScreens) {
      this.args = args;
      // Read before any screen change alters the camera, so it holds the scene's own mask.
      defaultCullingMask = args.mainCamera.cullingMask;

      if (args.gameData.miniGamesData.isNone && Log.d.isDebug())
        Log.d.debug("Not starting mini games, mini game data is empty.");

      // Three optional steps chained with flatMap: the game data has mini-games data, then the
      // config enables them, then at least one car supports them. A None at any step stops the
      // chain.
      miniGamesOpt =
        args.gameData.miniGamesData
          .flatMap(_ => {
            var cfgOpt = args.gameConfig.miniGames;
            if (cfgOpt.isNone && Log.d.isDebug())
              Log.d.debug("Not starting mini games, because they are turned off from config.");

            return cfgOpt.map(cfg => F.t(_, cfg));
          })
          .flatMap(minigames => {
            // Keeps only the bindings of cars flagged supportsMiniGames. NonEmpty.toNonEmpty
            // returns None when that list is empty, and the error below is logged in that case.
            var carsOpt = NonEmpty.toNonEmpty(
              args
              .allCars
              .models
              .Where(car => car.binding.supportsMiniGames)
              .Select(car => car.binding)
              .ToImmutableList()
            );
            if (carsOpt.isNone) Log.d.error("Can't start mini games because cars are empty!");

            return carsOpt.map(carsNonEmpty => {
              if (Log.d.isDebug())
                Log.d.debug($"Initializing mini games with {carsNonEmpty.a.Count} cars");

              var data = minigames._1;
              var cfg = minigames._2;
              // Wrapped in a logged lazy value, so the prefab is cloned and the screen built only
              // when .strict is first read, for example by a mini-games button click.
              var menuScreen = F.loggedLazy("MiniGamesScreen", () => new MiniGamesScreen.Init(
                data.screenPrefab.clone(), args.loading, carsNonEmpty,
                eventStream, args.mainCamera, dialogFactory,
                cfg, adsPart.rewardedAds, args.unlockedFeatures, adsPart.bannerIsShowing,
                args.carMaterialFactory, args.defaultCarDriveAudio
              ));

              return new MiniGamesInitData(data, menuScreen, cfg);
            });
          });

      // The mini-games screen, when present, is appended after the caller's screens as an
      // IScreen<ScreensEnum>.
      this.additionalScreens = additionalScreens.Concat(
        miniGamesOpt.map(t => t.init.upcast<MiniGamesScreen.Init, IScreen<ScreensEnum>>())
      ).ToArray();
      selectedWorld = args.selectedWorld;
      loadTLPConfigAt = args.gameConfigCommon.init.initTLPConfigAtNthLevelLoad;
      loadTLPAdsAt = args.gameConfigCommon.init.initTLPAdsAtNthLevelLoad;
      // Evaluates to false when the config has no mini-games section.
      var miniGamesInWorldSelect = args.gameConfig.miniGames.fold(false, cfg => cfg.miniGamesButtonType.showInWorldSelect());
      // With one world and the mini-games button not in world select, this is false, and Start
      // goes straight to car select.
      useWorldSelectScreen = wModels.Length > 1 || miniGamesInWorldSelect;
      // Passes rateUs the future of the delayed config, so it can wait for the config before it
      // decides anything.
      rateUs.init(tlpConfig.future, args.gameConfigCommon, dialogFactory);
    }

    /// <summary>
    /// Call once, after the constructor. moreGames is built first because its screens are given to
    /// ScreensBinding. sc is built after screens, because the subscriptions that follow need both.
    /// </summary>
    public virtual void init(
      Camera canvasCamera, ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens,
      Promise<Fn<CurrentScreenInfo>> screenDataP, ITiming timing,
      IRxVal<bool> subscribedToValsaViaKids, IRxRef<float> cameraBackgroundScale,
      DataCollectionConsent lawSet
    ) {
      // Each frameScope wraps one construction step so that its time is measured under the given
      // name.
      using (timing.frameScope("moreGames")) {
        moreGames = new TryMoreGamesLORVARELModule.Init(
          gameData.tryMoreGamesLORVARELModule,
          analytics, args.lorvarelXPromoConfig,
          eventStream, canvasCamera, controllerMouseCursor.cursorPosition,
          gameData.voiceOver.flatMap(sm => sm.finishedAllLevels), subscribedToValsaViaKids
        );
      }

      using (timing.frameScope("screens")) {
        // Builds every screen binding, including the start, settings and parental-gate screens,
        // and passes the callbacks and models each one needs.
        screens = new ScreensBinding.Init(
          args.screens,
          additionalScreens.Concat(moreGames.screens),
          startScreen => new StartScreen.Init(
            startScreen, args.lorvarelXPromoConfig, gameData.logoUiPrefab, gameData.playIcon, eventStream, args.ggPromotion,
            miniGamesOpt.flatMap(miniGames => {
              var type = miniGames.cfg.miniGamesButtonType;
              return (
                type.showStartScreenSmallButton()
                  ? miniGames.data.buttonPrefabSmall.some()
                : type.showStartScreenLargeButton()
                  ? miniGames.data.buttonPrefabLarge.some()
                  : F.none<UIClickForwarder>()
              )
              .map(prefab =>
                new StartScreen.Init.CreateMiniGameButton((small, large) => {
                  // The start screen offers two placeholders; the same type check picks the one
                  // that matches the chosen prefab size.
                  var rt = type.showStartScreenSmallButton() ? small : large;

                  // The identity extractor applies because these prefabs are click forwarders
                  // themselves. The returned subscription is tied to the clone's game object.
                  createMiniGamesBtn(prefab, rt, miniGames, a => a);

                  return rt;
                })
              );
            }), args.unlockedFeatures
          ),
          settingsScreen => new SettingsScreen.Init(settingsScreen, iabOpt, args.analytics, eventStream),
          parentalGate => new ParentalGateScreen.Init(parentalGate, analytics, dialogFactory, eventStream),
          wModels, selectedWorld, analytics, args.gameConfig, args.gameConfigCommon,
          adsPart.rewardedAds, runOnEveryScreen, eventStream,
          gameData.gamePrefabs.revivePopupPrefab, gameCoinsTpl.map(_ => _._1),
          gameData.voiceOver.flatMap(sm => sm.watchAdToGetMoreCoins),
          args.mainCamera, canvasCamera, controllerMouseCursor.cursorPosition,
          dialogFactory, args.carUnlocksController, args.ggPromotion,
          miniGamesOpt.flatMap(miniGames =>
            miniGames.cfg.miniGamesButtonType.showInWorldSelect().opt(() =>
              (CreateMiniGamesWorldFn) (parent => createMiniGamesBtn(
                miniGames.data.buttonPrefabWorld, parent, miniGames,
                a => a.clickForwarder
              ))
            )
          ), iabOpt, args.carMaterialFactory, F.opt(gameData as DataForGameTypeFKR).map(data => data.currencyModule),
          lawSet
        );
      }

      // Back presses are ignored when the subscription UI handles the press, when
      // args.ignoreBackPresses is true, while a level is loading, or while ads disable UI input or
      // are being rendered. The subscription check runs first, so a press it handles stops the
      // others from being evaluated.
      using (timing.frameScope("ScreenController"))
        sc = new ScreenController(
          analytics, new InitialScreen(), eventStream,
          new ScreenController<GameUsableScreen, ScreenEvent, ScreensEnum>.IgnoreBackClicks(() =>
              subscriptionOpt.exists(s => s.handleBack()) ||
              args.ignoreBackPresses() ||
              loadState == LoadState.LOADING ||
              adsPart.ads.lorvarel.flatMap(tlp => tlp.future.value)
                .exists(ads => ads.signals.disableUiInput.value != AdNetworkSignals.DisableUIInput.OFF ||
                               ads.signals.adRenderedByUnity.value)
          )
        );

      // Becomes None for worlds without background colors.
      var backgroundColorsOpt = selectedWorld.map(wm => wm.binding.backgroundColors.value);

      // The black background is active only when the active screen uses a background and the
      // selected world defines colors.
      sc.active
        .zip(backgroundColorsOpt, (screen, _) => screen.useBackground && _.isSome)
        .subscribe(
          screens.blackBackground.gameObject, screens.blackBackground.gameObject.SetActive
        );
      // Recolors both backgrounds when the world changes. A world without colors leaves the
      // previous colors in place.
      backgroundColorsOpt.subscribe(tracker, colorsOpt => {
        foreach (var backgroundColors in colorsOpt) {
          screens.blackBackground.color = backgroundColors.blackBackgroundColor;
          screens.whiteBackground.color = backgroundColors.whiteBackgroundColor;
        }
      });

      // The function is stored and evaluated whenever screen info is requested, so it always
      // reports the screen active at that moment. "subs" is added only while the subscription UI
      // is visible and expanded, and it is joined with the screen's analytics data using a '|'
      // separator.
      screenDataP.complete(() => {
        var screen = sc.active.value;
        var postfix = subscriptionOpt
          .flatMap(s => s.isVisibleAndExpanded)
          .filter(_ => _)
          .map(_ => "subs");

        return new CurrentScreenInfo(
          screen.screenType.s(ScreensEnumExts.str), 
          postfix.join(screen.analyticsAdditionalData, (a, b) => $"{a}|{b}")
        );
      });
      // Keeps the current screen name in LORVARELSettings for other code to read.
      sc.active.subscribe(tracker, screen => LORVARELSettings.currentScreen = screen.ToString().some());

      _cameraBackgroundScale = cameraBackgroundScale;

      // BACK BUTTON
      {
        // The back button lives in additionalButtonsPanel, outside every screen. screenChanged
        // shows or hides it from each screen's backButtonEnabled.
        backButton = args.gameData.gamePrefabs.backButton.clone(parent: additionalButtonsPanel);
        backButton.gameObject.uiClick().subscribe(backButton.gameObject, _ => {
          analytics.report(new AE_UIButtonClick("Back"));
          sc.userClickedBack();
        });
      }

      // START SCREEN
      {
        // The start click only pushes an event. handleScreenEvent routes it to
        // onNormalGameModeChosen.
        screens.start.start.onClick.subscribe(screens.start.gameObject, _ => {
          analytics.report(new AE_UIButtonClick("Start"));
          eventStream.push(ScreenEventStartScreenPlayClicked.instance);
        });
      }

      // LEVEL FINISHED SCREEN
      screens.levelFinished.onComplete(screenRx => {
        // A car chosen on the level-finished screen goes through selectACar, which then navigates
        // to level select.
        screenRx
          .flatMap(_ => _.selectNewCar)
          .subscribe(tracker, selectACar);
        screenRx
          .flatMap(_ => _.showInterstitial)
          .subscribe(tracker, _ => {
            // Shows an interstitial through whichever ad backend the Either holds. Nothing is
            // shown while the backend's future has no value yet.
            adsPart.ads.either.voidFold(
              tlp => {
                foreach (var ads in tlp.future.value)
                  ads.showInterstitial(screenRx.value.analyticsScreenName());
              },
              nsdkF => {
                foreach (var api in nsdkF.value) api.showAd();
              }
            );
          });
        // Shows the rate-us prompt without forcing it. The subscription lives as long as the
        // rateUs game object.
        screenRx
          .flatMap(_ => _.showRateUs)
          .subscribe(rateUs.gameObject, _ => rateUs.show(forceShow: false));
      });

      // WORLD SELECT
      screens.worldSelect.onComplete(s => {
        s.worldClick.subscribe(tracker, w => {
          // Clicks are ignored unless world select is the active screen.
          if (sc.active.value != s) return;
          selectedWorld.value = w;
          // A world counts as open when it is permanently unlocked or unlocked for a time.
          // Analytics receives the negation, meaning "was locked".
          var unlockForced = w.isUnlocked || w.isUnlockedTimed;
          analytics.report(new AE_WorldSelected(selectedWorld.value.name, !unlockForced));
          if (unlockForced) {
            sc.goToNextScreen(onWorldSelectClickChangeScreen);
          } else {
            // A locked world leads to the unlock screen only when that screen has active buttons.
            // Otherwise a short info dialog is shown instead.
            var s2 = screens.worldUnlock.strict;
            if (s2.hasActiveButtons) sc.goToNextScreen(s2);
            else dialogFactory.strict.createShortInfo("No connection to the Internet", "Close");
          }
        });
      });

      // LEVEL SELECT
      screens.levelSelect.onComplete(screenRx => {
        screenRx
          .flatMap(_ => _.levelStart)
          .subscribe(tracker, level => {
            // Levels the world refuses to play are ignored silently.
            if (!selectedWorld.value.canPlayLevel(level)) return;
            selectedLevelNumber = (LevelNumber) level;
            loadSelectedLevelNormal(false);
          });
      });

      // Starting at int.MinValue means the first event can never match the current frame number.
      var lastScreenEventFrame = int.MinValue;
      var blockScreenEvents = sc.active.flatMap(s => s.blockScreenEvents);
      sc.eventStream.subscribe(tracker, e => {
        // Events arriving while the active screen blocks them are dropped, not queued.
        if (blockScreenEvents.value) {
          if (Log.d.isDebug()) Log.d.debug($"Screen Controller event blocked: {e}");
          return;
        }

        // Only the first event in a frame is handled. If two buttons fire in the same frame, the
        // second event is discarded.
        if (lastScreenEventFrame == Time.frameCount) return;
        lastScreenEventFrame = Time.frameCount;
        if (Log.d.isDebug()) Log.d.debug($"Screen Controller event: {e}");
        var handled = handleScreenEvent(e);
        if (!handled) Log.d.error("Unhandled screen event: " + e);
      });

      // ADS
      isBannerShowing.value = false;

      // SETTINGS BTN
      {
        // The settings button belongs to the start screen. screenChanged shows it only while Start
        // is active.
        settingsButton = screens.start.settings;
        settingsButton.gameObject.uiClick().subscribe(settingsButton.gameObject, _ =>
          sc.goToNextScreen(screens.settings.strict)
        );
      }
      // NO ADS BTN
      var noAdsButton = screens.settings.project(_ => _.noAds);
      // True only when ads are not already disabled and billing is supported. Without an IAB
      // implementation the value is a constant false.
      showNoAdsButton = adsPart.adsDisabled.zip(
        iabOpt
          .map(a => a.billingSupported.toRxVal().map(__ => Option.flatten(__).isSome))
          .getOrElse(RxVal.cached(false)),
        (adsDisabled, billingSupported) => !adsDisabled && billingSupported
      );
      noAdsButton.onComplete(btn => {
        btn.gameObject.SetActive(false); // this will get turned on at the relevant moment by the subscription
        showNoAdsButton.subscribe(btn.gameObject, btn.gameObject.SetActive);
      });
      // Closing settings acts like a back press, so it goes through the controller's back
      // handling.
      screens.settings.onComplete(screen => screen.close.onClick.subscribe(screen.gameObject, _ => {
        analytics.report(new AE_UIButtonClick("Close Settings"));
        sc.userClickedBack();
      }));

      // Automatically move camera on menu screens
      sc.active
        .zip(selectedWorld, (screen, world) => F.t(screen, world))
        .subscribe(tracker, t => {
          var screen = t._1;
          var world = t._2;
          if (screen.useBackground) {
            args.mainCamera.transform.position = world.binding.menuCameraPosition;
          }
        });

      // The cross-promo button on the start screen is visible only when no banner is showing, no
      // offerwall button is shown, no offerwall is loaded and a more-games URL exists.
      isBannerShowing
        .zip(
          doShowOfferwallButton,
          adsPart.offerwallF.toRxVal(),
          (bannerShowing, showOfferwallButton, offerwallOpt) =>
            !bannerShowing && !showOfferwallButton && !offerwallOpt.isSome && GeneratedBuildInfo.moreGamesUrl.isSome
        )
        .subscribe(screens.start.gameObject, screens.start.setTLPXPromoVisible);

      // True only when a play screen exists and its pause state is PLAYING. No level, or no pause
      // state, counts as not playing.
      var isPlaying = PlayScreen.rxInstance
        .map(levelInitOpt => levelInitOpt.map(levelInit => levelInit.pauseState))
        .optFlatMap(pauseState => pauseState)
        .map(pauseStateOpt => pauseStateOpt.fold(false, ps => ps == PlayUI.PauseState.PLAYING));
      // The controller mouse cursor is active in screens only while neither gameplay nor the
      // loading cover is running.
      var notPlayingNorLoading = isPlaying.zip(
        args.loading.isActive, (_isPlaying, _loadingActive) => !_isPlaying && !_loadingActive
      );
      notPlayingNorLoading.subscribe(tracker, show => cmcInScreens.value = show);

      // Subscribed after settingsButton and backButton are assigned, because screenChanged uses
      // both.
      sc.active.subscribe(tracker, screenChanged);
    }

    /// <summary>
    /// Clones prefab under parent and opens the mini-games screen on click. That screen is built on
    /// first access through .strict. extractClick finds the click forwarder inside the cloned
    /// object.
    /// </summary>
    private Tpl<A, ISubscription> createMiniGamesBtn<A>(
      A prefab, Transform parent, MiniGamesInitData miniGames,
      Fn<A, UIClickForwarder> extractClick
    ) where A : MonoBehaviour {
      // The subscription is tied to the clone's game object, so it ends when the button is
      // destroyed.
      var obj = prefab.clone(parent: parent);
      var sub = extractClick(obj)
        .onClick
        .subscribe(obj.gameObject, _ => sc.goToNextScreen(miniGames.init.strict));
      return F.t(obj, sub);
    }

    /// <summary>
    /// Stores the car, plays its selection sound once its assets finish loading asynchronously,
    /// reports the choice and opens level select. Navigation does not wait for the assets.
    /// </summary>
    protected void selectACar(CarsSkinModel car) {
      selectedCar = car.some();
      car.binding.assetLoader.strict.loadASync()._2
        .onComplete(assets => stopAndPlaySound(assets.carSelectSound));

      analytics.report(new AE_CarSelected(car.binding.uniqueIdentifier));
      sc.goToNextScreen(screens.levelSelect.strict.value);
    }

    /// <summary>
    /// Default no-op hook that ScreensBinding calls for every screen.
    /// </summary>
    protected virtual void runOnEveryScreen(IScreen<ScreensEnum> screen) {}

    /// <summary>
    /// Runs on every change of the active screen and applies its per-screen rules: world reset,
    /// banner, offerwall, rate-us, settings and back buttons, terrain, gyro background, culling
    /// mask and load state.
    /// </summary>
    protected virtual void screenChanged(IUsableScreen<ScreensEnum> screen) {
      if (screen.screenType == ScreensEnum.Start) {
        // Returning to Start resets the selection to the first world, so wModels must not be
        // empty.
        selectedWorld.value = wModels[0];
      }

      // Whether the banner should show is decided by the screen's name being in
      // adsPart.showBannerScreens.
      var bannerShow = screen.isScreenNameInList(adsPart.showBannerScreens);
      isStartScreen.value = screen.screenType == ScreensEnum.Start;

      // Keeps the loaded offerwall only when this screen type has offerwall options that accept
      // it.
      var offerwallOpt = adsPart.offerwallF.value.filter(ow =>
        adsPart.showOfferwallScreens.get(screen.screenType).exists(opts => opts.shouldShowOfferwall(ow))
      );
      foreach (var ads in adsPart.ads.lorvarel.flatMap(a => a.future.value)) {
        // Non-banner screens hide the banner. On banner screens a new banner is requested only if
        // none is showing or the config asks for a refresh on every change.
        if (!bannerShow) {
          ads.hideBanner();
          isBannerShowing.value = false;
        }
        else {
          if (!isBannerShowing.value || adsPart.alwaysRefreshBanner)
            isBannerShowing.value = ads.showBanner(screen.analyticsScreenName()).isSome;
        }
      }
      foreach (var offerwall in adsPart.offerwallF.value) {
        // The offerwall object is active only for the Left handler, on non-banner screens, when
        // this screen allows the offerwall.
        adsPart.offerwall.gameObject.SetActive(offerwall.fns.isLeft && !bannerShow && offerwallOpt.isSome);
        // Offerwall button state is updated only on non-banner screens. On banner screens it keeps
        // its last value.
        if (!bannerShow) {
          doShowOfferwallButton.value = offerwallOpt.isSome;
          var fns = offerwall.fns;
          fns
            .voidFold(
              gHandler => {
                // The Left handler moves the button to the bottom on the Play screen and to its
                // other position elsewhere. The Right SDK is just enabled or disabled.
                if (doShowOfferwallButton.value) {
                  var isAtBottom = screen.screenType == ScreensEnum.Play;
                  adsPart.offerwall.setPosition(isAtBottom);
                }
              },
              sdk => { sdk.setEnabled(doShowOfferwallButton.value); }
            );
        }
      }

      // The rate-us prompt can stay open only on the level-finished screen.
      if (screen.screenType != ScreensEnum.LevelFinished) {
        rateUs.hide();
      }

      settingsButton.gameObject.SetActive(screen.screenType == ScreensEnum.Start);
      var commonParams = selectedWorld.value.binding.commonParams;
      // True when the world's customization data includes a garage background for the
      // customization screen.
      var hasGarageBackground = commonParams
        .customizationBackgroundData
        .value
        .flatMap(data => data.customizationScreenBackground.value)
        .isSome;

      var isCarCustomizationGarage =
        screen.screenType == ScreensEnum.CarCustomization &&
        hasGarageBackground;

      // The menu terrain shows only on background screens of worlds that have terrain, and never
      // in the garage view.
      menuTerrain.gameObject.SetActive(
        screen.useBackground &&
        commonParams.terrain.value.isSome &&
        !isCarCustomizationGarage
      );
      args.gyroBackground.gameObject.SetActive(!isCarCustomizationGarage);

      // Background screens render only the menu layers; all other screens get the camera's
      // original mask back.
      args.mainCamera.cullingMask = screen.useBackground ? menuCullingMask : defaultCullingMask;

      // Leaving Play resets the state to MENU, which lets the next loadLevel call proceed.
      if (screen.screenType != ScreensEnum.Play) loadState = LoadState.MENU;

      backButton.gameObject.SetActive(screen.backButtonEnabled);
    }

    /// <summary>
    /// No game-coins model by default. Subclasses can provide one, and its first element goes to
    /// the screens.
    /// </summary>
    protected virtual Option<Tpl<GameCoinsModel, GameCoinsView.Init>> gameCoinsTpl =>
      F.none<Tpl<GameCoinsModel, GameCoinsView.Init>>();

    /** If this code returns false, an error is logged to highlight unknown screen event. **/
    protected virtual bool handleScreenEvent(ScreenEvent evt) {
      // Events are split across an outer switch and a nested one inside its default case; both
      // levels behave as one dispatch.
      switch (evt) {
        case ScreenEventStartScreenPlayClicked _: onNormalGameModeChosen(); return true;
        case ScreenEventChangeToScreen e: sc.goToNextScreen(e.screen); return true;
        case ScreenEventFinishedFkrLevel e:
          onFkrLevelCompleted(e.levelData);
          return true;
        case ScreenEventFinishedRcLevel e:
          // The result depends on whether the level-finished screen supports this data. If it
          // returns false, the caller logs the event as unhandled.
          return onRcLevelCompleted(e.levelData);
        case ScreenEventNoAdsClicked _: onNoAdsClicked(); return true;
        case ScreenEventRestartClicked e: {
          // Restart and go back to correct place
          sc.backToTags(restartBackToTags, new HistoryStack<GameUsableScreen>.GetTags<ScreenTag>(ScreenTags.tagsFor));
          // Reloads the same selected level after the history has been unwound.
          loadSelectedLevelNormal(firstTimeExperience: e.firstTimeExperience); 
          return true;
        }
        case ScreenEventHomeClicked _  : sc.backTo(screens.start); return true;
        case ScreenEventLevelSelectClicked _: sc.backTo(screens.levelSelect.strict.value); return true;
        case ScreenEventCarSelectClicked _  : sc.backTo(screens.carSelect.strict.value); return true;
        case ScreenEventNextLevelClicked _  : {
          // For level 3 of a 10-level world this is true; for level 10 it is false.
          var hasNextLevel = selectedLevelNumber.value < selectedWorld.value.binding.numberOfLevels;
          if (hasNextLevel) {
            // A game-data flag chooses between returning to the level map and loading the next
            // level directly.
            if (args.gameData.openMapUponPressingNextInLevelFinishedScreen.value) {
              sc.backTo(screens.levelSelect.strict.value);
            }
            else {
              nextLevel();
            }
          }
          else {
            // The world's position in wModels decides whether another world follows this one.
            var isLastWorld = args.wModels.IndexOf(selectedWorld.value) == args.wModels.Length - 1;
            // With showExternalLinks false this is always true. With it true, an unlockable next
            // world (not the last) also returns to world select. On the last world, with links
            // shown, the finished-all-levels screen replaces the current one.
            var goBackToWorldSelect =
              !args.unlockedFeatures.showExternalLinks ||
              args.unlockedFeatures.unlockNextWorldAfterCompletingAllLevels && !isLastWorld;
            if (goBackToWorldSelect) {
              sc.backTo(screens.worldSelect.strict);
            } else {
              sc.replaceCurrentScreen(moreGames.finishedAllLevels.strict);
            }
          }

          return true;
        }
        case StartScreenBack _: {
          // The quit question is asked once per entry of adsPart.ads.beltarix, after any exit ad.
          // With no entry no dialog appears, yet the event still counts as handled.
          foreach (var beltarixF in adsPart.ads.beltarix) {
            foreach (var api in beltarixF.value) api.showExitAd();
            dialogFactory.strict
              .createQuestion("Do you want to quit the game?", "Yes", "No")
              .onComplete(yes => { if (yes) Application.Quit(); });
          }
          return true;
        }
        default: switch(evt) {
          case ScreenEventMoreGamesClicked e: {
            // Uses the in-game more-games screen when it is ready. Otherwise it opens the build's
            // more-games URL with a listing analytics event, or logs an error when there is no
            // URL.
            if (moreGames.isReady) {
              sc.goToNextScreen(moreGames.moreGamesScreen.strict.switchTo(e.fromScreen, e.gameToOpen));
            }
            else {
              if (GeneratedBuildInfo.moreGamesUrl.isSome) {
                var url = GeneratedBuildInfo.moreGamesUrl.get;
                analytics.report(
                  new AE_XPromo_ListingOpened(e.fromScreen.analyticsScreenName(), AE_XPromo_ListingOpened.Kind.Regular)
                );
                Application.OpenURL((string) url);
              }
              else {
                Log.d.error("More games button clicked, but more games URL is None!");
              }
            }

            return true;
          }
          case ScreenEventSettingsButtonClick _: sc.goToNextScreen(screens.settings.strict); return true;
          case ScreenEventAboutButtonClick _: sc.goToNextScreen(screens.about.strict); return true;
          case ScreenEventOpenUrl e:
            // With external links allowed the URL opens directly. Otherwise the parental gate is
            // shown and opens it only after the gate is passed.
            if (args.unlockedFeatures.showExternalLinks) {
              Application.OpenURL(e.url);
            }
            else {
              sc.goToNextScreen(screens.parentalGate.strict.show(() => Application.OpenURL(e.url), e.callSource));
            }
            return true;
          case ScreenEventContinueClicked _:
            // Rebuilds the history from Start, then goes wherever a Start click would lead.
            sc.backTo(screens.start);
            sc.goToNextScreen(onStartClickChangeScreen);
            return true;
          case ScreenEventBackClicked e:
            // Goes back past any history entry that carries one of the given tags.
            sc.backSkippingTagged(e.skipIfContainsAnyOfTheseTags, new HistoryStack<GameUsableScreen>.GetTags<ScreenTag>(ScreenTags.tagsFor));
            return true;
          default: 
            return false;
        }
      }
    }

    /// <summary>
    /// Prepares the level-finished screen according to its concrete type, records the completion in
    /// the world, then navigates. The screen must be prepared before onNormalModeLevelCompleted
    /// shows it.
    /// </summary>
    void onFkrLevelCompleted(LevelCompletedFkrData data) {
      var screen = screens.levelFinished.strict.value;
      switch (screen) {
        case LevelFinishedScreenWithCoins.Init s:
          s.prepareForShowing(selectedLevelNumber, data);
          break;
        case LevelFinishedScreenNormal.Init s:
          s.prepareForShowing(selectedLevelNumber, data.levelCompleteData);
          break;
        default:
          screen.prepareForShowingBase(data.levelCompleteData);
          break;
      }
      selectedWorld.value.normalLevelCompleted(selectedLevelNumber, data.levelCompleteData);
      onNormalModeLevelCompleted(data.levelCompleteData.commonData);
    }

    /// <summary>
    /// Handles the data only when the level-finished screen is the RC variant. Otherwise nothing
    /// changes and it returns false.
    /// </summary>
    bool onRcLevelCompleted(LevelCompletedRcData data) {
      if (screens.levelFinished.strict.value is LevelFinishedScreenRC.Init s) {
        s.prepareForShowing(selectedLevelNumber, data);
        selectedWorld.value.normalLevelCompleted(selectedLevelNumber, data.fkrData.levelCompleteData);
        onNormalModeLevelCompleted(data.fkrData.levelCompleteData.commonData);
        return true;
      }
      return false;
    }
    
    /// <summary>
    /// Does nothing without an IAB implementation. If billingSupported has not completed, or
    /// reports no support, a connection dialog appears; otherwise the no-ads purchase flow starts.
    /// </summary>
    void onNoAdsClicked() {
      foreach (var iab in iabOpt) {
        var future = iab.billingSupported;
        var option = future.value;
        option
          .flatMap(_ => _).voidFold(
            () => dialogFactory.strict.createShortInfo(
              "Connection problem.\nTry again later.", "Close"
            ),
            _iab => PurchasesInitPart.buyNoAds(
              sc,
              useParentalGate, 
              analytics, _iab,
              gameData.gameIAPs.noAds, screens,
              dialogFactory
            )
          );
      }
    }

    /// <summary>
    /// If the world is neither unlocked nor timed-unlocked after the level, for example because a
    /// timed unlock expired, the history returns to world select, the unlock screen opens and a
    /// "Time's up!" dialog appears. Otherwise the level-finished screen opens.
    /// </summary>
    protected void onNormalModeLevelCompleted(LevelCompletedCommonData commonData) {
      if (!selectedWorld.value.isUnlocked && !selectedWorld.value.isUnlockedTimed) {
        sc.backTo(screens.worldSelect.strict);
        sc.goToNextScreen(screens.worldUnlock.strict);
        dialogFactory.strict.createShortInfo("Time's up!", "Close");
      }
      else {
        sc.goToNextScreen(screens.levelFinished.strict.value);
      }
    }

    void onNormalGameModeChosen() {
      // For the first race of the first session, with first-time experience enabled, the menus are
      // skipped and level 1 starts with the world's first car.
      if (args.gameData.useFirstTimeExperience.value && gamePrefs.firstSession && gamePrefs.firstRace) {
        selectedCar = selectedWorld.value.carsSkinModels.a.First().some();
        selectedLevelNumber = new LevelNumber(1);
        loadSelectedLevelNormal(firstTimeExperience: true);
      }
      else {
        sc.goToNextScreen(onStartClickChangeScreen);
      }
    }

    /// <summary>
    /// Start leads to car select for single-world games without a world-select mini-games button,
    /// and to world select otherwise.
    /// </summary>
    protected virtual GameUsableScreen onStartClickChangeScreen {
      get {
        return !useWorldSelectScreen
          ? screens.carSelect.strict.value
          : screens.worldSelect.strict.upcast<WorldSelectScreen.Init, GameUsableScreen>();
      }
    }

    /// <summary>
    /// A None sound leaves the currently playing one untouched. dontDestroyOnLoad chooses whether
    /// the new sound survives scene changes.
    /// </summary>
    protected void stopAndPlaySound(Option<SoundInfo> sound, bool dontDestroyOnLoad = false) {
      foreach (var s in sound) {
        voiceOver.stop();
        voiceOver = s.play(dontDestroyOnLoad ? SoundInfo.PlayIn.allScenes : SoundInfo.PlayIn.activeScene);
      }
    }

    /// <summary>
    /// World select leads to car select unless a subclass overrides this.
    /// </summary>
    protected virtual GameUsableScreen onWorldSelectClickChangeScreen => screens.carSelect.strict.value;

    protected virtual Option<CarsSkinModel> selectedCarModel => selectedCar;

    /// <summary>
    /// Advances the level number, then loads the new level through the normal path.
    /// </summary>
    protected virtual void nextLevel() {
      selectedLevelNumber = selectedLevelNumber.next;
      loadSelectedLevelNormal();
    }

    /// <summary>
    /// Registers a new race and builds the normal-level parameters from the world's binding.
    /// </summary>
    protected virtual void loadSelectedLevelNormal(bool firstTimeExperience = false) {
      gamePrefs.newRace();
      var world = selectedWorld.value;
      var levelPart = world.getLevelLoadData(selectedLevelNumber);
      // With levelsCompleted at 4, level 3 counts as finished before and level 5 does not.
      var wasLevelFinishedBefore = selectedLevelNumber.value <= world.levelsCompleted.value;
      loadLevelNormal(
        selectedLevelNumber, selectedWorld.value, selectedCarModel, firstTimeExperience,
        new Either<NormalLevelInitParams, AdvancedLevelInitParams>(
          new NormalLevelInitParams(
            levelPart.rightValue, TagPrefab.a(carPhysics), world.binding.playUIPrefab, world.binding.playerStartingHp,
            world.binding.commonParams.playIcon, selectedLevelNumber, world.binding.sickCarAudioData, wasLevelFinishedBefore, args.loading
          )
        )
      );
    }

    /// <summary>
    /// Tells the world the level started, then returns whether loadLevel actually began loading. It
    /// is false when the state was not MENU.
    /// </summary>
    protected bool loadLevelNormal(LevelNumber level, [NotNull] WorldModel world, Option<CarsSkinModel> maybeCarModel, bool isFirstTimeExperience, Either<NormalLevelInitParams, AdvancedLevelInitParams> specificParams) {
      world.levelStarted(level);

      var started =
        loadLevel(
          maybeCarModel, world.getLevelLoadData(selectedLevelNumber), world.getLevelLabel(level), world.binding.commonParams,
          world.playerAdvantage(selectedLevelNumber),
          specificParams, world.onLoadCallbacks, isFirstTimeExperience
        );

      return started;
    }

    bool loadLevel(
      Option<CarsSkinModel> maybeCarModel,
      Either<SceneName, WorldModel.BlockLevelData> levelLoadData,
      string levelLabel, WorldCommonParams commonParams,
      Ref<LevelDifficulty.PlayerAdvantage> playerAdvantage,
      Either<NormalLevelInitParams, AdvancedLevelInitParams> specificParams,
      IOnLevelLoad[] onLoadCallbacks,
      bool isFirstTimeExperience
    ) {
      // A second call during loading or play is refused, so only one level load is ever in
      // progress.
      if (loadState != LoadState.MENU) {
        if (Log.d.isInfo()) Log.d.info("Load level called in wrong state: " + loadState);
        return false;
      }
      var sw = new Stopwatch();
      sw.Start();
      loadState = LoadState.LOADING;
      // Gravity is set per world before the level scenes load.
      Physics2D.gravity = new Vector2(0, commonParams.gravity);

      // The loading cover appears immediately and is hidden in afterSceneLoad.
      args.loading.startedLoading(immediate: true);

      // Declared first so the lambda can unsubscribe itself. The handler therefore runs for a
      // single level start per load call.
      Act<Level> onLevelStart = null;
      onLevelStart = _ => {
        Level.onLevelStart -= onLevelStart;
        // levelsLoaded has not yet been incremented for this level, so the first level gives 1 and
        // the third gives 3.
        uint loadTheseAt = levelsLoaded + 1;

        if (loadTheseAt >= loadTLPConfigAt) {
          if (Log.d.isDebug()) Log.d.debug($"Trying to init TLP Config at level load {loadTheseAt}");
          tlpConfig.tryInit();
        }

        if (loadTheseAt >= loadTLPAdsAt) {
          if (Log.d.isDebug()) Log.d.debug($"Trying to init TLP Ads at level load {loadTheseAt}");
          foreach (var q in adsPart.ads.lorvarel) q.tryInit();
        }

        // From here on loadLevel refuses new loads until a non-Play screen sets MENU again.
        loadState = LoadState.PLAYING;
        var param = new LevelInitParams(
          maybeCarModel.map(model => CarLevelInitData.a(model, args.defaultCarDriveAudio)),
          adsPart.bannerIsShowing, _cameraBackgroundScale, eventStream,
          levelLabel, commonParams, createBuyCoinsDialog(),
          showNoAdsButton,
          args.iab, args.carMaterialFactory, args.carSkinModelFactory,
          playerAdvantage, isFirstTimeExperience,
          args.selectedWorld.value.binding.maybeFinishPlace,
          specificParams
        );

        // Increments levelsLoaded and opens the play screen before the world's on-load callbacks
        // run.
        afterLevelLoad(param);

        foreach (var cb in onLoadCallbacks) {
          cb.run();
        }

        if (Log.d.isDebug())
          Log.d.debug($"Level {selectedLevelNumber.value} loaded in {sw.Elapsed}");
      };
      Level.onLevelStart += onLevelStart;

      // Progress is reset and PlayerPrefs is flushed to disk before any scene loading starts.
      args.loading.setProgress(0f);
      PlayerPrefs.Save();

      // Scene loading begins on the next frame, after the loading cover has been started in this
      // one.
      ASync.NextFrame(() => {
        void actSceneLoadAsync(SceneName name) {
          // Loads the scene in Unity's default single mode, replacing the loaded scenes. The
          // per-frame callback keeps running while it returns true, that is, until the load is
          // done.
          var fullScene = SceneManager.LoadSceneAsync((string) name);
          ASync.EveryFrame(() => {
            args.loading.setProgress(fullScene.progress);
            if (fullScene.isDone) {
              afterSceneLoad(SceneManager.GetSceneByName((string) name));
            }
            return !fullScene.isDone;
          });
        }
        void actExternalSceneLoadAsync(WorldModel.BlockLevelData data) {
          // Block levels load each distinct scene path once, additively, and all of them at the
          // same time.
          var scenes = data.levelData
                           .Select(_ => _.scenePath)
                           .Distinct()
                           .Select(path => F.t(path, SceneManager.LoadSceneAsync(scenePathToName((string) path), LoadSceneMode.Additive)))
                           .ToImmutableList();

          ASync.EveryFrame(() => {
            // Average progress of the block scenes fills the first half of the bar; scenes at 0.4
            // and 0.8 give 0.6, shown as 0.3.
            var totalProgress = scenes.Sum(_1 => _1._2.progress);
            var normalizedProgress = totalProgress / scenes.Count;
            args.loading.setProgress(normalizedProgress * 0.5f); // 50% of the loading bar is taken with these scenes
            // Once every block scene reports full progress, the world-data scene is loaded
            // additively and fills the second half. At 0.5 progress the bar shows 0.75.
            if (normalizedProgress >= 1.0f) {
              var mainScene = SceneManager.LoadSceneAsync(scenePathToName(data.worldDataScenePath), LoadSceneMode.Additive);
              ASync.EveryFrame(() => {
                  args.loading.setProgress(0.5f + mainScene.progress * 0.5f);
                  if (mainScene.isDone) {
                    afterSceneLoad(SceneManager.GetSceneByPath(data.worldDataScenePath));
                  }
                  return !mainScene.isDone;
                }
              );
              // Returning false stops this outer per-frame loop, so the world-data scene is
              // requested only once.
              return false;
            }

            return true;
          });
        }

        void afterSceneLoad(Scene activeScene) {
          // The loaded scene becomes the active scene before the loading cover is finished.
          SceneManager.SetActiveScene(activeScene);
          args.loading.finishedLoading();
        }
        // The Left case is a single scene name and the Right case is block-level data with several
        // scenes.
        levelLoadData.voidFold(actSceneLoadAsync, actExternalSceneLoadAsync);
      });

      // Reported as soon as loading is scheduled, before any scene has finished loading.
      analytics.report(new AE_LevelStarted(levelLabel));

      return true;

    }

    /// <summary>
    /// Takes the last path segment without its ".unity" suffix, so "Assets/Scenes/Level1.unity"
    /// becomes "Level1".
    /// </summary>
    static string scenePathToName(string path) => path.Split('/').Last().ensureDoesNotEndWith(".unity");

    /// <summary>
    /// Counts the level, activates the play screen object and builds its level init. Then it
    /// updates promotion-driven objects, forces a garbage collection and navigates to the play
    /// screen.
    /// </summary>
    void afterLevelLoad(LevelInitParams levelParams) {
      levelsLoaded++;
      var initializeLevelScreen = screens.play.strict;
      initializeLevelScreen.gameObject.SetActive(true);
      var levelInit = new PlayScreen.Init.LevelInit(initializeLevelScreen, levelParams);

      // Each tracked instance is activated only when a promotion is present.
      GreedyGameEnableGameObjectOnActivePromotion.instances.track(
        tracker, gg => gg.setActive(args.ggPromotion.isSome)
      );
      
      System.GC.Collect();

      sc.goToNextScreen(levelInit);
    }

    /// <summary>
    /// Reads the selected world each time, so it follows world changes.
    /// </summary>
    protected BaseCar carPhysics => selectedWorld.value.binding.carPhysics;

    /// <summary>
    /// Must run after init, because it uses screens, moreGames and sc. It creates the subscription
    /// UI and stores it in subscriptionOpt, where the back-press predicate and the screen-info
    /// postfix read it.
    /// </summary>
    public SubscriptionBinding.Init initSubscriptions(
      IRxVal<bool> subscriptionActive, IRxVal<bool> contactingServer
    ) {
      var subscription = new SubscriptionBinding.Init(
        screens.subscriptionPrefab.clone(parent: additionalButtonsPanel), args.lorvarelXPromoConfig, subscriptionActive,
        contactingServer, args.gameConfigCommon.subscriptionData, analytics,
        args.gameConfigCommon.useAccelerometerToMoveSubscriptionKey
      );
      // The top bar of the more-games screen follows subscriptionActive once that screen exists.
      moreGames.moreGamesScreen.onComplete(screen =>
        RxValOps.subscribe(subscriptionActive, screen.topBar, screen.topBar.SetActive)
      );
      sc.active.zip(args.loading.isActive, (screen, loadingActive) => F.t(screen, loadingActive)).subscribe(subscription.tracker, _ => {
        var screen = _._1;
        var parentalGateOrLoadingActive = _._2;
        // Deactivated on the parental gate and while the loading cover is active.
        if (screen.screenType == ScreensEnum.ParentalGate || parentalGateOrLoadingActive) {
          subscription.isActive.value = false;
        }
        else {
          subscription.isActive.value = true;
          {
            // Start shows the minimal form, More Games shows the top bar, and every other screen
            // keeps it closed.
            var state =
              screen.screenType == ScreensEnum.Start ? SubscriptionBinding.DisplayState.Minimal :
              screen.screenType == ScreensEnum.MoreGames ? SubscriptionBinding.DisplayState.TopBarVisible :
              SubscriptionBinding.DisplayState.Closed;

            subscription.setDisplayState(state);
          }
        }
      });
      subscriptionOpt = subscription.some();
      return subscription;
    }

    /// <summary>
    /// The three phases of a level load that loadLevel, onLevelStart and screenChanged move
    /// between.
    /// </summary>
    private enum LoadState : byte {
      MENU, LOADING, PLAYING
    }

    /// <summary>
    /// Bundles the mini-games data, the lazily built screen and the config, so they reach the
    /// constructor and the button factories together.
    /// </summary>
    private struct MiniGamesInitData : IEquatable<MiniGamesInitData> {
      public readonly MiniGamesData data;
      public readonly LazyVal<MiniGamesScreen.Init> init;
      public readonly MiniGamesCfg cfg;

      public MiniGamesInitData(
        MiniGamesData data, LazyVal<MiniGamesScreen.Init> init, MiniGamesCfg cfg
      ) {
        this.data = data;
        this.init = init;
        this.cfg = cfg;
      }

      public override string ToString() =>
        $"MiniGamesInitData(" +
          $"data: {data}, " +
          $"init: {init}, " +
          $"cfg: {cfg}" +
        $")";

      /// <summary>
      /// Combines the field hashes with a multiply-and-xor, treating a null reference field as 0.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (data == null ? 0 : data.GetHashCode());
          hashCode = (hashCode * 397) ^ (init == null ? 0 : init.GetHashCode());
          hashCode = (hashCode * 397) ^ cfg.GetHashCode();
          return hashCode;
        }
      }

      /// <summary>
      /// Compares the fields one by one with their own Equals.
      /// </summary>
      public bool Equals(MiniGamesInitData other) =>
        data.Equals(other.data) &&
        init.Equals(other.init) &&
        cfg.Equals(other.cfg);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is MiniGamesInitData && Equals((MiniGamesInitData) obj);
      }

      public static bool operator ==(MiniGamesInitData left, MiniGamesInitData right) => left.Equals(right);
      public static bool operator !=(MiniGamesInitData left, MiniGamesInitData right) => !left.Equals(right);
    }

    /// <summary>
    /// The car data a level needs: its binding, its part set and the drive audio to use.
    /// </summary>
    public struct CarLevelInitData : IEquatable<CarLevelInitData> {
      public readonly CarBinding carBinding;
      public readonly PartsForSingleCar parts;
      public readonly CarAudioDataSO carAudio;

      public static CarLevelInitData a(CarsSkinModel model, CarAudioDataSO defaultCarDriveAudio) {
        // Reads the model's current parts value when called. The level therefore gets the parts
        // chosen at level start.
        return new CarLevelInitData(model.binding, model.currentCarParts.parts.value, defaultCarDriveAudio);
      }

      public CarLevelInitData(CarBinding carBinding, PartsForSingleCar parts, CarAudioDataSO carAudio) {
        this.carBinding = carBinding;
        this.parts = parts;
        this.carAudio = carAudio;
      }

      public override string ToString() =>
        $"CarLevelInitData(" +
          $"carBinding: {carBinding}, " +
          $"parts: {parts}, " +
          $"carAudio: {carAudio}" +
        $")";

      /// <summary>
      /// Same hash scheme as the other structs, treating a null binding or audio as 0.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (carBinding == null ? 0 : carBinding.GetHashCode());
          hashCode = (hashCode * 397) ^ parts.GetHashCode();
          hashCode = (hashCode * 397) ^ (carAudio == null ? 0 : carAudio.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(CarLevelInitData other) =>
        carBinding.Equals(other.carBinding) &&
        parts.Equals(other.parts) &&
        carAudio.Equals(other.carAudio);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CarLevelInitData && Equals((CarLevelInitData) obj);
      }

      public static bool operator ==(CarLevelInitData left, CarLevelInitData right) => left.Equals(right);
      public static bool operator !=(CarLevelInitData left, CarLevelInitData right) => !left.Equals(right);
    }

    /// <summary>
    /// Everything PlayScreen.Init.LevelInit receives for one level. loadLevel builds it inside
    /// onLevelStart.
    /// </summary>
    public struct LevelInitParams : IEquatable<LevelInitParams> {
      public readonly Option<CarLevelInitData> carInitData;
      /// <summary>
      /// Used to adjust GUI elements to avoid collisions with banners.
      /// </summary>
      public readonly IRxVal<bool> moveGUIUp;
      public readonly IRxRef<float> backgroundScale;
      public readonly com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream;
      public readonly string levelLabel;
      public readonly WorldCommonParams worldParams;
      public readonly Option<BuyCoinsDialog> createBuyCoinsDialog;
      public readonly IRxVal<bool> showNoAdsButton;
      public readonly Option<ITLPIAB> iab;
      public readonly ICarMaterialFactory carMaterialFactory;
      public readonly CarsSkinModel.Factory carSkinModelFactory;
      /// <summary>
      /// Shared reference taken from the world for the selected level.
      /// </summary>
      public readonly Ref<LevelDifficulty.PlayerAdvantage> playerAdvantage;
      public readonly bool isFirstTimeExperience;
      public readonly Option<WorldBinding.FinishPlaceData> finishPlaceData;
      /// <summary>
      /// Left holds normal-level settings and Right holds advanced-level ones. The normal loader
      /// always fills Left.
      /// </summary>
      public readonly Either<NormalLevelInitParams, AdvancedLevelInitParams> specificParams;

      public LevelInitParams(
        Option<CarLevelInitData> carInitData, IRxVal<bool> moveGUIUp, IRxRef<float> backgroundScale,
        com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, string levelLabel, WorldCommonParams worldParams,
        Option<BuyCoinsDialog> createBuyCoinsDialog, IRxVal<bool> showNoAdsButton, Option<ITLPIAB> iab,
        ICarMaterialFactory carMaterialFactory, CarsSkinModel.Factory carSkinModelFactory,
        Ref<LevelDifficulty.PlayerAdvantage> playerAdvantage, bool isFirstTimeExperience,
        Option<WorldBinding.FinishPlaceData> finishPlaceData,
        Either<NormalLevelInitParams, AdvancedLevelInitParams> specificParams
      ) {
        this.carInitData = carInitData;
        this.moveGUIUp = moveGUIUp;
        this.backgroundScale = backgroundScale;
        this.eventStream = eventStream;
        this.levelLabel = levelLabel;
        this.worldParams = worldParams;
        this.createBuyCoinsDialog = createBuyCoinsDialog;
        this.showNoAdsButton = showNoAdsButton;
        this.iab = iab;
        this.carMaterialFactory = carMaterialFactory;
        this.carSkinModelFactory = carSkinModelFactory;
        this.playerAdvantage = playerAdvantage;
        this.isFirstTimeExperience = isFirstTimeExperience;
        this.finishPlaceData = finishPlaceData;
        this.specificParams = specificParams;
      }

      public override string ToString() =>
        $"LevelInitParams(" +
          $"carInitData: {carInitData}, " +
          $"moveGUIUp: {moveGUIUp}, " +
          $"backgroundScale: {backgroundScale}, " +
          $"eventStream: {eventStream}, " +
          $"levelLabel: {levelLabel}, " +
          $"worldParams: {worldParams}, " +
          $"createBuyCoinsDialog: {createBuyCoinsDialog}, " +
          $"showNoAdsButton: {showNoAdsButton}, " +
          $"iab: {iab}, " +
          $"carMaterialFactory: {carMaterialFactory}, " +
          $"carSkinModelFactory: {carSkinModelFactory}, " +
          $"playerAdvantage: {playerAdvantage}, " +
          $"isFirstTimeExperience: {isFirstTimeExperience}, " +
          $"finishPlaceData: {finishPlaceData}, " +
          $"specificParams: {specificParams}" +
        $")";

      /// <summary>
      /// Option and Either fields are hashed directly; reference fields count as 0 when null.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ carInitData.GetHashCode();
          hashCode = (hashCode * 397) ^ (moveGUIUp == null ? 0 : moveGUIUp.GetHashCode());
          hashCode = (hashCode * 397) ^ (backgroundScale == null ? 0 : backgroundScale.GetHashCode());
          hashCode = (hashCode * 397) ^ (eventStream == null ? 0 : eventStream.GetHashCode());
          hashCode = (hashCode * 397) ^ (levelLabel == null ? 0 : levelLabel.GetHashCode());
          hashCode = (hashCode * 397) ^ (worldParams == null ? 0 : worldParams.GetHashCode());
          hashCode = (hashCode * 397) ^ createBuyCoinsDialog.GetHashCode();
          hashCode = (hashCode * 397) ^ (showNoAdsButton == null ? 0 : showNoAdsButton.GetHashCode());
          hashCode = (hashCode * 397) ^ iab.GetHashCode();
          hashCode = (hashCode * 397) ^ (carMaterialFactory == null ? 0 : carMaterialFactory.GetHashCode());
          hashCode = (hashCode * 397) ^ (carSkinModelFactory == null ? 0 : carSkinModelFactory.GetHashCode());
          hashCode = (hashCode * 397) ^ (playerAdvantage == null ? 0 : playerAdvantage.GetHashCode());
          hashCode = (hashCode * 397) ^ isFirstTimeExperience.GetHashCode();
          hashCode = (hashCode * 397) ^ finishPlaceData.GetHashCode();
          hashCode = (hashCode * 397) ^ specificParams.GetHashCode();
          return hashCode;
        }
      }

      /// <summary>
      /// Member-wise comparison, with string.Equals used for the label.
      /// </summary>
      public bool Equals(LevelInitParams other) =>
        carInitData.Equals(other.carInitData) &&
        moveGUIUp.Equals(other.moveGUIUp) &&
        backgroundScale.Equals(other.backgroundScale) &&
        eventStream.Equals(other.eventStream) &&
        string.Equals(levelLabel, other.levelLabel) &&
        worldParams.Equals(other.worldParams) &&
        createBuyCoinsDialog.Equals(other.createBuyCoinsDialog) &&
        showNoAdsButton.Equals(other.showNoAdsButton) &&
        iab.Equals(other.iab) &&
        carMaterialFactory.Equals(other.carMaterialFactory) &&
        carSkinModelFactory.Equals(other.carSkinModelFactory) &&
        playerAdvantage.Equals(other.playerAdvantage) &&
        isFirstTimeExperience.Equals(other.isFirstTimeExperience) &&
        finishPlaceData.Equals(other.finishPlaceData) &&
        specificParams.Equals(other.specificParams);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is LevelInitParams && Equals((LevelInitParams) obj);
      }

      public static bool operator ==(LevelInitParams left, LevelInitParams right) => left.Equals(right);
      public static bool operator !=(LevelInitParams left, LevelInitParams right) => !left.Equals(right);
    }

    /// <summary>
    /// Settings specific to a normal level. loadSelectedLevelNormal builds them from the world
    /// binding.
    /// </summary>
    public struct NormalLevelInitParams : IEquatable<NormalLevelInitParams> {
      public readonly Option<WorldModel.BlockLevelData> levelLoadData;
      public readonly TagPrefab<BaseCar> carPrefab;
      public readonly PlayUI playUI;
      public readonly Option<WorldBinding.PlayerHp> startingHealth;
      public readonly Sprite goIcon;
      public readonly LevelId levelId;
      public readonly Option<SickCarAudioData> maybeSickCarAudioData;
      /// <summary>
      /// True when the level number does not exceed the world's completed level count at load time.
      /// </summary>
      public readonly bool wasLevelFinishedBefore;
      public readonly LoadingCoverBinding.Init loading;

      public NormalLevelInitParams(
        Option<WorldModel.BlockLevelData> levelLoadData, TagPrefab<BaseCar> carPrefab, PlayUI playUI,
        Option<WorldBinding.PlayerHp> startingHealth, Sprite goIcon, LevelId levelId, Option<SickCarAudioData> maybeSickCarAudioData,
        bool wasLevelFinishedBefore, LoadingCoverBinding.Init loading
      ) {
        this.levelLoadData = levelLoadData;
        this.carPrefab = carPrefab;
        this.playUI = playUI;
        this.startingHealth = startingHealth;
        this.goIcon = goIcon;
        this.levelId = levelId;
        this.maybeSickCarAudioData = maybeSickCarAudioData;
        this.wasLevelFinishedBefore = wasLevelFinishedBefore;
        this.loading = loading;
      }

      public override string ToString() =>
        $"NormalLevelInitParams(" +
          $"levelLoadData: {levelLoadData}, " +
          $"carPrefab: {carPrefab}, " +
          $"playUI: {playUI}, " +
          $"startingHealth: {startingHealth}, " +
          $"goIcon: {goIcon}, " +
          $"levelId: {levelId}, " +
          $"maybeSickCarAudioData: {maybeSickCarAudioData}, " +
          $"wasLevelFinishedBefore: {wasLevelFinishedBefore}, " +
          $"loading: {loading}" +
        $")";

      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ levelLoadData.GetHashCode();
          hashCode = (hashCode * 397) ^ (carPrefab == null ? 0 : carPrefab.GetHashCode());
          hashCode = (hashCode * 397) ^ (playUI == null ? 0 : playUI.GetHashCode());
          hashCode = (hashCode * 397) ^ startingHealth.GetHashCode();
          hashCode = (hashCode * 397) ^ (goIcon == null ? 0 : goIcon.GetHashCode());
          hashCode = (hashCode * 397) ^ levelId.GetHashCode();
          hashCode = (hashCode * 397) ^ maybeSickCarAudioData.GetHashCode();
          hashCode = (hashCode * 397) ^ wasLevelFinishedBefore.GetHashCode();
          hashCode = (hashCode * 397) ^ (loading == null ? 0 : loading.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(NormalLevelInitParams other) =>
        levelLoadData.Equals(other.levelLoadData) &&
        carPrefab.Equals(other.carPrefab) &&
        playUI.Equals(other.playUI) &&
        startingHealth.Equals(other.startingHealth) &&
        goIcon.Equals(other.goIcon) &&
        levelId.Equals(other.levelId) &&
        maybeSickCarAudioData.Equals(other.maybeSickCarAudioData) &&
        wasLevelFinishedBefore.Equals(other.wasLevelFinishedBefore) &&
        loading.Equals(other.loading);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is NormalLevelInitParams && Equals((NormalLevelInitParams) obj);
      }

      public static bool operator ==(NormalLevelInitParams left, NormalLevelInitParams right) => left.Equals(right);
      public static bool operator !=(NormalLevelInitParams left, NormalLevelInitParams right) => !left.Equals(right);
    }

    /// <summary>
    /// Settings for an advanced level: the car prefab, the play UI and the achievements.
    /// </summary>
    public struct AdvancedLevelInitParams : IEquatable<AdvancedLevelInitParams> {
      public readonly TagPrefab<AdvancedCar> carPrefab;
      public readonly AdvancedPlayUI playUI;
      public readonly WorldBinding.LevelAchievments achievements;

      public AdvancedLevelInitParams(TagPrefab<AdvancedCar> carPrefab, AdvancedPlayUI playUI, WorldBinding.LevelAchievments achievements) {
        this.carPrefab = carPrefab;
        this.playUI = playUI;
        this.achievements = achievements;
      }

      public override string ToString() => $"AdvancedLevelInitParams(carPrefab: {carPrefab}, playUI: {playUI}, achievements: {achievements})";

      /// <summary>
      /// Same hash scheme as the other structs, treating null fields as 0.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (carPrefab == null ? 0 : carPrefab.GetHashCode());
          hashCode = (hashCode * 397) ^ (playUI == null ? 0 : playUI.GetHashCode());
          hashCode = (hashCode * 397) ^ (achievements == null ? 0 : achievements.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(AdvancedLevelInitParams other) =>
        carPrefab.Equals(other.carPrefab) &&
        playUI.Equals(other.playUI) &&
        achievements.Equals(other.achievements);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is AdvancedLevelInitParams && Equals((AdvancedLevelInitParams) obj);
      }

      public static bool operator ==(AdvancedLevelInitParams left, AdvancedLevelInitParams right) => left.Equals(right);
      public static bool operator !=(AdvancedLevelInitParams left, AdvancedLevelInitParams right) => !left.Equals(right);
    }
  }
}

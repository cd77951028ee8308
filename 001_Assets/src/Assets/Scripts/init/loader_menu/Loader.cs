using System;
using System.Collections;
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.lorvarel_adnet.views;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Init {
  /// <summary>
  /// Starts the game. It sits beside <see cref="Main"/> on the scene's root object and, on Start, runs
  /// <see cref="InitializationController.init"/> as a coroutine with what it takes: the framework's parts (the configs
  /// the game ships, analytics, stage reporting, timing; its ads over the game's ad network, AdMob, whose adapter
  /// reads its ad units from the framework's config), what the scene holds (Main) and the player's situation (no
  /// known age, no geocoding, no SweetPricing, the global data-collection law). While the game starts it shows a
  /// loading view over the canvas, styled by its <see cref="LoaderStyle"/> when it has one, and ignores the back key;
  /// once the game has started it takes the view away and runs what the game gave it to finish (the start screen).
  /// Its object outlives the scenes that load later (the levels).
  /// </summary>
  public class Loader : MonoBehaviour, IMB_Start {
    #pragma warning disable 649
    [SerializeField] LoaderStyle style;
    #pragma warning restore 649

    public readonly LORVARELAnalytics analytics = new LORVARELAnalytics();
    public readonly StageReporting<InitStageName> stageReporting = new StageReporting<InitStageName>();
    public readonly IRxRef<bool> cmcInScreens = RxRef.a(false);
    readonly IDisposableTracker tracker = new DisposableTracker();
    Future<Fn<CurrentScreenInfo>> screenData = Future.unfulfilled<Fn<CurrentScreenInfo>>();

    /// <summary>The game has started: its start screen is up.</summary>
    public bool finished { get; private set; }

    /// <summary>The screen the player is on, once the game has started.</summary>
    public Option<CurrentScreenInfo> currentScreen => screenData.value.map(info => info());

    public void Start() {
      DontDestroyOnLoad(gameObject); // the game's scene root stays while the level scenes load in its place
      StartCoroutine(load());
    }

    IEnumerator load() {
      var main = GetComponent<Main>();
      var log = Log.d;
      var flavor = FKRsGeneratedBuildInfo.flavor;
      if (log.isInfo()) log.info($"Starting the {flavor} flavour");

      var parseConfigsStage = LORVARELGameLoader.parseConfigs(
        LORVARELGameLoader.remoteConfig, GameConfigCommon.parser, DefaultGameConfigs.common,
        gameConfigParser(flavor), defaultGameConfig(flavor, main.gameData),
        ImmutableArray.Create(AdMobAdNet.factory(AdNetwork.AdMob, cfg => cfg.admob))
      );

      var loadingView = createLoadingView(main.canvas.transform);
      var transitionIn = new TransitionInInstructions(loadingView);
      transitionIn.instance.subscribe(tracker, shown => { if (shown == null) Destroy(loadingView); });

      var onInitializationFinished = Future<Action>.async(out var onInitializationFinishedP);
      screenData = Future<Fn<CurrentScreenInfo>>.async(out var screenDataP);
      // The player's sessions as the game counts them (GamePrefs); this one is counted when the models start.
      var sessionNumber = new SessionNumber(PrefVal.player.uinteger("game-sessions").value + 1);

      yield return InitializationController.init(
        tracker, stageReporting, main, parseConfigsStage, analytics, new LORVARELAnalyticsSettings(),
        new Timing(log), log, main.canvasCamera, new ControllerMouseCursor.Init(), cmcInScreens,
        playerAge: Option<Age>.None, ignoreBackClicks: () => !finished,
        sweetPricingInit: Option<SweetPricingInit>.None, ggPromotion: Option<GreedyGamePromotion.Init>.None,
        onInitializationFinishedP: onInitializationFinishedP, screenDataP: screenDataP,
        deviceGeocoding: Option<DeviceGeocodingResult>.None,
        getCurrentIPGeocoding: () => Option<ServerIPGeocodingResult>.None,
        bannerAdView: F.lazy(() => Instantiate(main.bannerAdViewPrefab)),
        interstitialViewLazy: F.lazy(() => Instantiate(main.interstitialAdViewPrefab)),
        lawSet: new DataCollectionConsent.Global(true), sessionNumber: sessionNumber,
        transitionInInstructions: transitionIn
      );

      onInitializationFinished.onComplete(finish => {
        finished = true;
        finish();
        if (log.isInfo()) log.info("The game has started");
      });
    }

    GameObject createLoadingView(Transform canvas) {
      var view = new GameObject("Loading", typeof(RectTransform));
      view.transform.SetParent(canvas, false);
      var bar = new GameObject("Loading bar", typeof(RectTransform)).AddComponent<Image>();
      bar.transform.SetParent(view.transform, false);
      if (style != null) style.loadingBarStyle.applyStyle(bar);
      return view;
    }

    static Config.Parser<object, IImmediateConfig> gameConfigParser(GameFlavor flavor) {
      switch (flavor) {
        case GameFlavor.ADVANCED: return AdvancedMotoGameConfig.parser.map(cfg => (IImmediateConfig) cfg);
        case GameFlavor.CRASH: return Config.idParser<object>().map(_ => (IImmediateConfig) PonyGameConfig.instance);
        default: return FKRsGameConfig.parser.map(cfg => (IImmediateConfig) cfg);
      }
    }

    static IImmediateConfig defaultGameConfig(GameFlavor flavor, DataForGameType gameData) {
      switch (flavor) {
        case GameFlavor.ADVANCED: return DefaultGameConfigs.advanced;
        case GameFlavor.CRASH: return PonyGameConfig.instance;
        default:
          var fkr = gameData as DataForGameTypeFKR;
          return DefaultGameConfigs.fkrs(
            fkr == null ? Option<float>.None : fkr.baseCarWinningChanceOpt.value,
            fkr == null ? Option<uint[]>.None : fkr.guaranteedCarWinningAfterOpt.value
          );
      }
    }
  }
}

/*
 * Collects every dependency the screens initialisation step needs into one object of readonly
 * fields. The public constructor takes a MainControllerInitArgs plus the values that vary per game
 * type, and pulls everything else out of args and args.commonArgs. It then hands all of it to the
 * private constructor, which stores each value as given. The only derived field is loading, which
 * is built from the loading cover binding and the game data's loading text image. Fields cannot be
 * reassigned after construction, so every consumer sees the same references.
 */
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using Assets.modules.screen_controller;
using Code;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.tlpiab;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using System.Collections.Immutable;
using UnityEngine;
using GreedyGamePromotionInit = Assets.Code.Ads.GreedyGame.GreedyGamePromotion.Init;
using IgnoreBackPresses = Assets.modules.screen_controller.ScreenController<Assets.Code.Screens.GameUsableScreen,
    Assets.Code.Screens.Events.ScreenEvent, Assets.Code.Screens.enums.ScreensEnum>.IgnoreBackClicks;

namespace Assets.Code.Init {
  [PublicAPI]
  public sealed class ScreensInitPartArgs {
    public readonly DataForGameType gameData;
    public readonly ModelsInitPart.AllCars allCars;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly GamePrefs gamePrefs;
    public readonly ScreensBinding screens;
    public readonly RateUs rateUs;
    public readonly RectTransform additionalButtonsPanel;
    /// <summary>
    /// Supplied by the caller rather than read from args, so the caller chooses which reactive
    /// reference the screens share for the selected world.
    /// </summary>
    public readonly IRxRef<WorldModel> selectedWorld;
    public readonly bool useParentalGate;
    public readonly Utils.Audio coinCollectSound;
    /// <summary>
    /// When built through the public constructor, this is the same Subject instance as
    /// args.eventStream, so events pushed here reach that subject's existing subscribers.
    /// </summary>
    public readonly Subject<ScreenEvent> eventStream;
    public readonly AdsInitPart adsPart;
    public readonly Ferr2DT_PathTerrain menuTerrain;
    public readonly LORVARELAnalytics analytics;
    /// <summary>
    /// Option-typed fields such as this one, carUnlocksController and ggPromotion may hold no
    /// value, so consumers must handle the empty case.
    /// </summary>
    public readonly Option<ITLPIAB> iab;
    public readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    public readonly GameConfigCommon gameConfigCommon;
    public readonly IGameSpecificConfig gameConfig;
    public readonly LazyVal<DialogFactory> dialogFactory;
    public readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;
    public readonly Option<CarUnlocksController> carUnlocksController;
    public readonly IgnoreBackPresses ignoreBackPresses;
    public readonly Option<GreedyGamePromotionInit> ggPromotion;
    public readonly Camera mainCamera;
    public readonly Transform gyroBackground;
    /// <summary>
    /// Not a constructor parameter. It is computed in the constructor body from the passed
    /// LoadingCoverBinding, and the binding itself is not kept as a field.
    /// </summary>
    public readonly LoadingCoverBinding.Init loading;
    public readonly UnlockedFeatures unlockedFeatures;
    public readonly CarMaterialFactory carMaterialFactory;
    public readonly CarsSkinModel.Factory carSkinModelFactory;
    public readonly CarAudioDataSO defaultCarDriveAudio;

    /// <summary>
    /// Private, so code outside this class must go through the public overload, which feeds these
    /// parameters positionally. Its order differs from the field order, so any added parameter must
    /// be placed to match both the parameter list and the forwarding call.
    /// </summary>
    ScreensInitPartArgs(
      [NotNull] DataForGameType gameData,
      ImmutableArray<WorldModel> wModels, GamePrefs gamePrefs, ScreensBinding screens,
      RateUs rateUs, RectTransform additionalButtonsPanel,
      IRxRef<WorldModel> selectedWorld,
      AdsInitPart adsPart,
      Ferr2DT_PathTerrain menuTerrain,
      LORVARELAnalytics analytics, Option<ITLPIAB> iab,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfigCommon,
      IGameSpecificConfig gameConfig,
      LazyVal<DialogFactory> dialogFactory,
      IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig,
      Option<CarUnlocksController> carUnlocksController,
      IgnoreBackPresses ignoreBackPresses,
      bool useParentalGate,
      Utils.Audio coinCollectSound, Subject<ScreenEvent> eventStream,
      Option<GreedyGamePromotionInit> ggPromotion,
      Camera mainCamera,
      Transform gyroBackground,
      ModelsInitPart.AllCars allCars,
      [NotNull] LoadingCoverBinding loadingCoverBinding,
      UnlockedFeatures unlockedFeatures,
      CarMaterialFactory carMaterialFactory,
      CarsSkinModel.Factory carSkinModelFactory,
      CarAudioDataSO defaultCarDriveAudio
    ) {
      this.gameData = gameData;
      this.wModels = wModels;
      this.gamePrefs = gamePrefs;
      this.screens = screens;
      this.rateUs = rateUs;
      this.additionalButtonsPanel = additionalButtonsPanel;
      this.selectedWorld = selectedWorld;
      this.useParentalGate = useParentalGate;
      this.coinCollectSound = coinCollectSound;
      this.eventStream = eventStream;
      this.carUnlocksController = carUnlocksController;
      this.adsPart = adsPart;
      this.menuTerrain = menuTerrain;
      this.analytics = analytics;
      this.iab = iab;
      this.lorvarelConfig = lorvarelConfig;
      this.gameConfigCommon = gameConfigCommon;
      this.gameConfig = gameConfig;
      this.dialogFactory = dialogFactory;
      this.lorvarelXPromoConfig = lorvarelXPromoConfig;
      this.ignoreBackPresses = ignoreBackPresses;
      this.ggPromotion = ggPromotion;
      this.mainCamera = mainCamera;
      this.gyroBackground = gyroBackground;
      this.allCars = allCars;
      this.unlockedFeatures = unlockedFeatures;
      this.carMaterialFactory = carMaterialFactory;
      this.carSkinModelFactory = carSkinModelFactory;
      this.defaultCarDriveAudio = defaultCarDriveAudio;
      // Assigned last because it is the one value built rather than copied. It dereferences
      // gameData.loadingTextImage, which is why gameData is marked NotNull: a null here throws
      // before the object is complete. The third argument is passed as null.
      loading = new LoadingCoverBinding.Init(loadingCoverBinding, gameData.loadingTextImage, null);
    }

    /// <summary>
    /// Tells JetBrains code analysis not to report this constructor as unused even though no direct
    /// call to it is shown.
    /// </summary>
    [UsedImplicitly]
    public ScreensInitPartArgs(
      [NotNull] MainControllerInitArgs args,
      DataForGameType gameData,
      IRxRef<WorldModel> selectedWorld,
      AdsInitPart adsPart,
      IGameSpecificConfig gameConfig,
      Option<CarUnlocksController> carUnlocksControllerOpt,
      bool useParentalGate,
      ModelsInitPart.AllCars allCars
    ) : this(
      gameData, args.commonArgs.modelsInitPart.wModels,
      args.commonArgs.modelsInitPart.gamePrefs,
      args.screens, args.rateUs, args.additionalButtonsPanel,
      selectedWorld,
      adsPart,
      args.commonArgs.menuTerrain,
      args.analytics, args.iab,
      args.lorvarelConfig, args.gameConfigCommon, gameConfig,
      args.dialogFactory,
      args.lorvarelXPromoConfig,
      carUnlocksControllerOpt,
      args.ignoreBackPresses,
      useParentalGate,
      args.coinCollectSound, args.eventStream,
      args.ggPromotion,
      args.commonArgs.mainCamera,
      args.commonArgs.gyroBackground,
      allCars,
      args.loadingCoverBinding,
      args.unlockedFeatures,
      args.commonArgs.carMaterialFactory,
      args.commonArgs.carSkinModelFactory,
      args.commonArgs.defaultCarDriveAudio
    ) { }
  }
}

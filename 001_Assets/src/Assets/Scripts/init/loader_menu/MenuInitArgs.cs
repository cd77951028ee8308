/*
 * Defines an editor asset for the loading bar style and two argument bundles that carry the
 * services, scene objects, reactive values and promises the menu controller is started with.
 * MainControllerInitArgs holds menu-level dependencies and nests a MainControllerCommonArgs, so
 * the common bundle has to be built first and passed into the menu bundle's constructor. Both
 * bundles store their values in readonly fields set once by the constructor, so the references
 * cannot be reassigned later, although the objects they point to may still change. Each bundle
 * gives value-style equality: Equals compares its fields pairwise, and GetHashCode and ToString
 * are built from the same fields in declaration order.
 */
using System;
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// CreateAssetMenu adds a Loader Style entry to the editor's Create menu, so instances are made
  /// and saved as project assets rather than built in code.
  /// </summary>
  [CreateAssetMenu(menuName="Loader Style")]
  [AdvancedInspector.AdvancedInspector(true)]
  public class LoaderStyle : ScriptableObject {
    #pragma warning disable 649
    /// <summary>
    /// Warning 649 (field never assigned) is silenced around this field because Unity's serializer
    /// fills it from the asset data, which the compiler cannot see.
    /// </summary>
    public GraphicStyle loadingBarStyle;
    #pragma warning restore 649
  }

  /// <summary>
  /// Holds the menu-level dependencies in one object so they can be passed around as a single
  /// value. Option-typed fields such as iab, ggPromotion and subscriptions model a dependency that
  /// may be absent, instead of using null for that case.
  /// </summary>
  public class MainControllerInitArgs : IEquatable<MainControllerInitArgs> {
    public readonly ScreensBinding screens;
    public readonly Option<ITLPIAB> iab;
    public readonly RateUs rateUs;
    public readonly RectTransform additionalButtonsPanel;
    public readonly OfferwallButtonPositions offerwall;
    public readonly UnlockedFeatures unlockedFeatures;
    public readonly LORVARELAnalytics analytics;
    public readonly AdsSubsystem ads;
    public readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    public readonly GameConfigCommon gameConfigCommon;
    public readonly LazyVal<DialogFactory> dialogFactory;
    public readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;
    public readonly Audio coinCollectSound;
    /// <summary>
    /// A Subject is both observable and observer, so any holder of these arguments can push
    /// ScreenEvent values into this stream and subscribe to it through the same reference.
    /// </summary>
    public readonly Subject<ScreenEvent> eventStream;
    /// <summary>
    /// somethingEverPurchased below reads through this reference, so a null here makes that
    /// property throw.
    /// </summary>
    public readonly MainControllerCommonArgs commonArgs;
    public readonly ScreenController<GameUsableScreen, ScreenEvent, ScreensEnum>.IgnoreBackClicks ignoreBackPresses;
    public readonly Option<Ads.GreedyGame.GreedyGamePromotion.Init> ggPromotion;
    public readonly LoadingCoverBinding loadingCoverBinding;
    public readonly Option<ISubscriptionHandler> subscriptions;
    public readonly IRxVal<bool> adsDisabled;

    /// <summary>
    /// Nothing is stored for this property: each read goes through commonArgs.modelsInitPart and
    /// returns the reactive value that models part holds at that moment. It throws if commonArgs or
    /// modelsInitPart is null.
    /// </summary>
    public IRxVal<bool> somethingEverPurchased { get { return commonArgs.modelsInitPart.somethingEverPurchased; } }

    /// <summary>
    /// Copies each argument into its same-named readonly field, with no null or validity checks, so
    /// callers are responsible for passing usable values.
    /// </summary>
    public MainControllerInitArgs(
      ScreensBinding screens, Option<ITLPIAB> iab, RateUs rateUs, RectTransform additionalButtonsPanel,
      OfferwallButtonPositions offerwall, UnlockedFeatures unlockedFeatures, LORVARELAnalytics analytics,
      AdsSubsystem ads, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfigCommon,
      LazyVal<DialogFactory> dialogFactory, IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig,
      Audio coinCollectSound, Subject<ScreenEvent> eventStream, MainControllerCommonArgs commonArgs,
      ScreenController<GameUsableScreen, ScreenEvent, ScreensEnum>.IgnoreBackClicks ignoreBackPresses,
      Option<Ads.GreedyGame.GreedyGamePromotion.Init> ggPromotion, LoadingCoverBinding loadingCoverBinding,
      Option<ISubscriptionHandler> subscriptions, IRxVal<bool> adsDisabled
    ) {
      this.screens = screens;
      this.iab = iab;
      this.rateUs = rateUs;
      this.additionalButtonsPanel = additionalButtonsPanel;
      this.offerwall = offerwall;
      this.unlockedFeatures = unlockedFeatures;
      this.analytics = analytics;
      this.ads = ads;
      this.lorvarelConfig = lorvarelConfig;
      this.gameConfigCommon = gameConfigCommon;
      this.dialogFactory = dialogFactory;
      this.lorvarelXPromoConfig = lorvarelXPromoConfig;
      this.coinCollectSound = coinCollectSound;
      this.eventStream = eventStream;
      this.commonArgs = commonArgs;
      this.ignoreBackPresses = ignoreBackPresses;
      this.ggPromotion = ggPromotion;
      this.loadingCoverBinding = loadingCoverBinding;
      this.subscriptions = subscriptions;
      this.adsDisabled = adsDisabled;
    }

    #region Equals and other

    /// <summary>
    /// Writes each field as name: value in declaration order, using each field's own ToString. A
    /// null field formats as empty text in the interpolated string, and commonArgs expands into its
    /// own nested text.
    /// </summary>
    public override string ToString() =>
         "MainControllerInitArgs(" +
         $"screens: {screens}, " +
         $"iab: {iab}, " +
         $"rateUs: {rateUs}, " +
         $"additionalButtonsPanel: {additionalButtonsPanel}, " +
         $"offerwall: {offerwall}, " +
         $"unlockedFeatures: {unlockedFeatures}, " +
         $"analytics: {analytics}, " +
         $"ads: {ads}, " +
         $"lorvarelConfig: {lorvarelConfig}, " +
         $"gameConfigCommon: {gameConfigCommon}, " +
         $"dialogFactory: {dialogFactory}, " +
         $"lorvarelXPromoConfig: {lorvarelXPromoConfig}, " +
         $"coinCollectSound: {coinCollectSound}, " +
         $"eventStream: {eventStream}, " +
         $"commonArgs: {commonArgs}, " +
         $"ignoreBackPresses: {ignoreBackPresses}, " +
         $"ggPromotion: {ggPromotion}, " +
         $"loadingCoverBinding: {loadingCoverBinding}, " +
         $"subscriptions: {subscriptions}, " +
         $"adsDisabled: {adsDisabled}" +
         ")";

    /// <summary>
    /// Folds the field hashes in order as hash = hash * 397 ^ fieldHash, starting from 0. For
    /// example, field hashes 2 then 5 give 0 * 397 ^ 2 = 2, then 2 * 397 = 794 and 794 ^ 5 = 799.
    /// Because each step multiplies before mixing, the same hashes in a different order give a
    /// different result.
    /// </summary>
    public override int GetHashCode() {
      // Lets the repeated multiplication by 397 wrap around on int overflow instead of throwing
      // when arithmetic checking is turned on.
      unchecked {
        var hashCode = 0;
        // A field that may be null contributes 0 instead of calling GetHashCode on a null
        // reference.
        hashCode = (hashCode * 397) ^ (screens == null ? 0 : screens.GetHashCode());
        // iab, gameConfigCommon, coinCollectSound, ggPromotion and subscriptions are hashed with
        // no null test, so a null in any of them would throw here.
        hashCode = (hashCode * 397) ^ iab.GetHashCode();
        hashCode = (hashCode * 397) ^ (rateUs == null ? 0 : rateUs.GetHashCode());
        hashCode = (hashCode * 397) ^ (additionalButtonsPanel == null ? 0 : additionalButtonsPanel.GetHashCode());
        hashCode = (hashCode * 397) ^ (offerwall == null ? 0 : offerwall.GetHashCode());
        hashCode = (hashCode * 397) ^ (unlockedFeatures == null ? 0 : unlockedFeatures.GetHashCode());
        hashCode = (hashCode * 397) ^ (analytics == null ? 0 : analytics.GetHashCode());
        hashCode = (hashCode * 397) ^ (ads == null ? 0 : ads.GetHashCode());
        hashCode = (hashCode * 397) ^ (lorvarelConfig == null ? 0 : lorvarelConfig.GetHashCode());
        hashCode = (hashCode * 397) ^ gameConfigCommon.GetHashCode();
        hashCode = (hashCode * 397) ^ (dialogFactory == null ? 0 : dialogFactory.GetHashCode());
        hashCode = (hashCode * 397) ^ (lorvarelXPromoConfig == null ? 0 : lorvarelXPromoConfig.GetHashCode());
        hashCode = (hashCode * 397) ^ coinCollectSound.GetHashCode();
        hashCode = (hashCode * 397) ^ (eventStream == null ? 0 : eventStream.GetHashCode());
        // This step pulls in MainControllerCommonArgs.GetHashCode, so any change to which fields
        // that class hashes also changes this result.
        hashCode = (hashCode * 397) ^ (commonArgs == null ? 0 : commonArgs.GetHashCode());
        hashCode = (hashCode * 397) ^ (ignoreBackPresses == null ? 0 : ignoreBackPresses.GetHashCode());
        hashCode = (hashCode * 397) ^ ggPromotion.GetHashCode();
        hashCode = (hashCode * 397) ^ (loadingCoverBinding == null ? 0 : loadingCoverBinding.GetHashCode());
        hashCode = (hashCode * 397) ^ subscriptions.GetHashCode();
        hashCode = (hashCode * 397) ^ (adsDisabled == null ? 0 : adsDisabled.GetHashCode());
        return hashCode;
      }
    }

    /// <summary>
    /// Compares the fields pairwise in declaration order and stops at the first mismatch, since
    /// &amp;&amp; short-circuits. Each step calls the left-hand field's own Equals, so types that
    /// do not override it compare by identity, while commonArgs compares field by field through its
    /// own Equals.
    /// </summary>
    public bool Equals(MainControllerInitArgs other) =>
      screens.Equals(other.screens) &&
      iab.Equals(other.iab) &&
      rateUs.Equals(other.rateUs) &&
      additionalButtonsPanel.Equals(other.additionalButtonsPanel) &&
      offerwall.Equals(other.offerwall) &&
      unlockedFeatures.Equals(other.unlockedFeatures) &&
      analytics.Equals(other.analytics) &&
      ads.Equals(other.ads) &&
      lorvarelConfig.Equals(other.lorvarelConfig) &&
      gameConfigCommon.Equals(other.gameConfigCommon) &&
      dialogFactory.Equals(other.dialogFactory) &&
      lorvarelXPromoConfig.Equals(other.lorvarelXPromoConfig) &&
      coinCollectSound.Equals(other.coinCollectSound) &&
      eventStream.Equals(other.eventStream) &&
      commonArgs.Equals(other.commonArgs) &&
      ignoreBackPresses.Equals(other.ignoreBackPresses) &&
      ggPromotion.Equals(other.ggPromotion) &&
      loadingCoverBinding.Equals(other.loadingCoverBinding) &&
      subscriptions.Equals(other.subscriptions) &&
      adsDisabled.Equals(other.adsDisabled);

    /// <summary>
    /// Returns false for null and true at once for the same reference. It then delegates to the
    /// typed overload only when obj is a MainControllerInitArgs or a subclass of it; any other type
    /// gives false.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is MainControllerInitArgs && Equals((MainControllerInitArgs) obj);
    }

    /// <summary>
    /// Calls the static object.Equals, which returns true for the same reference (including both
    /// null) and false when exactly one side is null. Otherwise it defers to the Equals(object)
    /// override above.
    /// </summary>
    public static bool operator ==(MainControllerInitArgs left, MainControllerInitArgs right) =>
      Equals(left, right);

    /// <summary>
    /// Plain negation of the same object.Equals call, so == and != always give opposite answers.
    /// </summary>
    public static bool operator !=(MainControllerInitArgs left, MainControllerInitArgs right) => 
      !Equals(left, right);
    #endregion
  }

  /// <summary>
  /// Holds the lower-level pieces, such as the tracker, stage reporting, timing, cameras, terrain,
  /// audio sources, car factories and consent data. The menu args reach these through their
  /// commonArgs field.
  /// </summary>
  public class MainControllerCommonArgs : IEquatable<MainControllerCommonArgs> {
    public readonly IDisposableTracker tracker;
    public readonly StageReporting<InitStageName> stageReporting;
    public readonly ITiming timing;
    public readonly DataForGameType gameData;
    public readonly SpriteRenderer background;
    public readonly Ferr2DT_PathTerrain menuTerrain;
    public readonly AudioSource backgroundAudio;
    public readonly ModelsInitPart modelsInitPart;
    public readonly Camera canvasCamera;
    public readonly ControllerMouseCursor.Init controllerMouseCursor;
    public readonly IRxRef<bool> cmcInScreens;
    public readonly Transform gyroBackground;
    public readonly Camera mainCamera;
    /// <summary>
    /// The bundle only stores these two promises; nothing in this class completes or reads them.
    /// </summary>
    public readonly Promise<Action> onInitializationFinishedP;
    public readonly Promise<Fn<CurrentScreenInfo>> screenDataP;
    public readonly IRxVal<bool> subscriptionActive;
    public readonly CarMaterialFactory carMaterialFactory;
    public readonly CarsSkinModel.Factory carSkinModelFactory;
    public readonly CarAudioDataSO defaultCarDriveAudio;
    public readonly DataCollectionConsent lawSet;
    public readonly TransitionInInstructions transitionInInstructions;

    /// <summary>
    /// Assigns each parameter to its same-named readonly field in order, without checks.
    /// </summary>
    public MainControllerCommonArgs(
      IDisposableTracker tracker, StageReporting<InitStageName> stageReporting, ITiming timing,
      DataForGameType gameData, SpriteRenderer background, Ferr2DT_PathTerrain menuTerrain,
      AudioSource backgroundAudio, ModelsInitPart modelsInitPart, Camera canvasCamera,
      ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens, Transform gyroBackground,
      Camera mainCamera, Promise<Action> onInitializationFinishedP, Promise<Fn<CurrentScreenInfo>> screenDataP,
      IRxVal<bool> subscriptionActive, CarMaterialFactory carMaterialFactory,
      CarsSkinModel.Factory carSkinModelFactory, CarAudioDataSO defaultCarDriveAudio,
      DataCollectionConsent lawSet, TransitionInInstructions transitionInInstructions
    ) {
      this.tracker = tracker;
      this.stageReporting = stageReporting;
      this.timing = timing;
      this.gameData = gameData;
      this.background = background;
      this.menuTerrain = menuTerrain;
      this.backgroundAudio = backgroundAudio;
      this.modelsInitPart = modelsInitPart;
      this.canvasCamera = canvasCamera;
      this.controllerMouseCursor = controllerMouseCursor;
      this.cmcInScreens = cmcInScreens;
      this.gyroBackground = gyroBackground;
      this.mainCamera = mainCamera;
      this.onInitializationFinishedP = onInitializationFinishedP;
      this.screenDataP = screenDataP;
      this.subscriptionActive = subscriptionActive;
      this.carMaterialFactory = carMaterialFactory;
      this.carSkinModelFactory = carSkinModelFactory;
      this.defaultCarDriveAudio = defaultCarDriveAudio;
      this.lawSet = lawSet;
      this.transitionInInstructions = transitionInInstructions;
    }

    #region Equals

    /// <summary>
    /// Formats the fields as name: value pairs in declaration order. This text also appears nested
    /// inside MainControllerInitArgs.ToString through commonArgs.
    /// </summary>
    public override string ToString() =>
         "MainControllerCommonArgs(" +
             $"tracker: {tracker}, " +
             $"stageReporting: {stageReporting}, " +
             $"timing: {timing}, " +
             $"gameData: {gameData}, " +
             $"background: {background}, " +
             $"menuTerrain: {menuTerrain}, " +
             $"backgroundAudio: {backgroundAudio}, " +
             $"modelsInitPart: {modelsInitPart}, " +
             $"canvasCamera: {canvasCamera}, " +
             $"controllerMouseCursor: {controllerMouseCursor}, " +
             $"cmcInScreens: {cmcInScreens}, " +
             $"gyroBackground: {gyroBackground}, " +
             $"mainCamera: {mainCamera}, " +
             $"onInitializationFinishedP: {onInitializationFinishedP}, " +
             $"screenDataP: {screenDataP}, " +
             $"subscriptionActive: {subscriptionActive}, " +
             $"carMaterialFactory: {carMaterialFactory}, " +
             $"carSkinModelFactory: {carSkinModelFactory}, " +
             $"defaultCarDriveAudio: {defaultCarDriveAudio}, " +
             $"lawSet: {lawSet}" +
         ")";

    /// <summary>
    /// Uses the same 397 multiply-and-xor fold, starting from 0, as MainControllerInitArgs.
    /// stageReporting is hashed with no null test, so a null there would throw.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ (tracker == null ? 0 : tracker.GetHashCode());
        hashCode = (hashCode * 397) ^ stageReporting.GetHashCode();
        hashCode = (hashCode * 397) ^ (timing == null ? 0 : timing.GetHashCode());
        hashCode = (hashCode * 397) ^ (gameData == null ? 0 : gameData.GetHashCode());
        hashCode = (hashCode * 397) ^ (background == null ? 0 : background.GetHashCode());
        hashCode = (hashCode * 397) ^ (menuTerrain == null ? 0 : menuTerrain.GetHashCode());
        hashCode = (hashCode * 397) ^ (backgroundAudio == null ? 0 : backgroundAudio.GetHashCode());
        hashCode = (hashCode * 397) ^ (modelsInitPart == null ? 0 : modelsInitPart.GetHashCode());
        hashCode = (hashCode * 397) ^ (canvasCamera == null ? 0 : canvasCamera.GetHashCode());
        hashCode = (hashCode * 397) ^ (controllerMouseCursor == null ? 0 : controllerMouseCursor.GetHashCode());
        hashCode = (hashCode * 397) ^ (cmcInScreens == null ? 0 : cmcInScreens.GetHashCode());
        hashCode = (hashCode * 397) ^ (gyroBackground == null ? 0 : gyroBackground.GetHashCode());
        hashCode = (hashCode * 397) ^ (mainCamera == null ? 0 : mainCamera.GetHashCode());
        hashCode = (hashCode * 397) ^ (onInitializationFinishedP == null ? 0 : onInitializationFinishedP.GetHashCode());
        hashCode = (hashCode * 397) ^ (screenDataP == null ? 0 : screenDataP.GetHashCode());
        hashCode = (hashCode * 397) ^ (subscriptionActive == null ? 0 : subscriptionActive.GetHashCode());
        hashCode = (hashCode * 397) ^ (carMaterialFactory == null ? 0 : carMaterialFactory.GetHashCode());
        hashCode = (hashCode * 397) ^ (carSkinModelFactory == null ? 0 : carSkinModelFactory.GetHashCode());
        hashCode = (hashCode * 397) ^ (defaultCarDriveAudio == null ? 0 : defaultCarDriveAudio.GetHashCode());
        hashCode = (hashCode * 397) ^ (lawSet == null ? 0 : lawSet.GetHashCode());
        return hashCode;
      }
    }

    /// <summary>
    /// Uses the same short-circuiting &amp;&amp; chain as the menu args. Because
    /// MainControllerInitArgs.Equals calls this through commonArgs, the result here also decides
    /// whether two menu bundles are equal.
    /// </summary>
    public bool Equals(MainControllerCommonArgs other) =>
      tracker.Equals(other.tracker) &&
        stageReporting.Equals(other.stageReporting) &&
        timing.Equals(other.timing) &&
        gameData.Equals(other.gameData) &&
        background.Equals(other.background) &&
        menuTerrain.Equals(other.menuTerrain) &&
        backgroundAudio.Equals(other.backgroundAudio) &&
        modelsInitPart.Equals(other.modelsInitPart) &&
        canvasCamera.Equals(other.canvasCamera) &&
        controllerMouseCursor.Equals(other.controllerMouseCursor) &&
        cmcInScreens.Equals(other.cmcInScreens) &&
        gyroBackground.Equals(other.gyroBackground) &&
        mainCamera.Equals(other.mainCamera) &&
        onInitializationFinishedP.Equals(other.onInitializationFinishedP) &&
        screenDataP.Equals(other.screenDataP) &&
        subscriptionActive.Equals(other.subscriptionActive) &&
        carMaterialFactory.Equals(other.carMaterialFactory) &&
        carSkinModelFactory.Equals(other.carSkinModelFactory) &&
        defaultCarDriveAudio.Equals(other.defaultCarDriveAudio) &&
        lawSet.Equals(other.lawSet);

    /// <summary>
    /// Applies the same null, same-reference and type checks as the menu args override before
    /// delegating to the typed Equals.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is MainControllerCommonArgs && Equals((MainControllerCommonArgs) obj);
    }

    /// <summary>
    /// Routes through the static object.Equals, so two null operands compare equal and a single
    /// null compares unequal without calling any instance member.
    /// </summary>
    public static bool operator ==(MainControllerCommonArgs left, MainControllerCommonArgs right) =>
      Equals(left, right);

    /// <summary>
    /// Negates the same static comparison, so == and != stay consistent for null operands too.
    /// </summary>
    public static bool operator !=(MainControllerCommonArgs left, MainControllerCommonArgs right) => 
      !Equals(left, right);
    #endregion
  }

  public class MainController {}
}

/*
 * Lets the player pick one of five mini-games, each shown as a button that may be locked behind a
 * rewarded video. The MonoBehaviour holds the inspector references, and the nested Init does the
 * work. On a click, Init may show an ad, then loads the game's scene under the loading cover and
 * builds that game's screen from the loaded component. If the screen is built, the main camera is
 * disabled and a screen-change event is pushed. If not, the user sees a generic dialog and the
 * error is logged. One of the three lockable games, kept in a player pref, is never locked.
 */
using UnityEngine;
using System.Collections.Immutable;
using Assets.Code.Screens;
using Assets.Code.Screens.puzzle;
using JetBrains.Annotations;
using Assets.Code.Screens.Dialog;
using com.beltelor.LORVARELGame.AdNetworks;
using Assets.Code.Cars.assets;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using Assets.Code.Cars;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using System;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Unlock;
using Assets.Code.Cars.Customizable;
using Assets.Code.Init;
using Assets.modules.screen_controller;
using DefaultScreen = Assets.Code.Screens.DefaultScreen;

namespace Assets.Code.MiniGames {
  /// <summary>
  /// Serialized references only. Each game field pairs a select button with the runtime reference
  /// to that game's scene.
  /// </summary>
  public class MiniGamesScreen : ScreenBehaviour {
    [SerializeField, NotNull] MemoryGameRef memory;
    [SerializeField, NotNull] PuzzleGameRef puzzle;
    [SerializeField, NotNull] ColoringGameRef coloring;
    [SerializeField, NotNull] BalloonPopingGameRef balloonPopping;
    [SerializeField, NotNull] MatchShapesGameRef matchShapes;
    [SerializeField, NotNull] UIClickForwarder buyAllButton;

    /// <summary>
    /// The screen logic for the mini-games menu, built from the MonoBehaviour plus shared services
    /// passed in by the caller.
    /// </summary>
    public sealed class Init : DefaultScreen, IHasBuyWholeGameButton, GameUsableScreen {
      readonly MiniGamesScreen backing;
      readonly LoadingCoverBinding.Init loading;
      readonly Camera mainCamera;
      readonly com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream;
      readonly LazyVal<DialogFactory> dialogFactory;
      readonly NonEmpty<ImmutableList<CarBinding>> cars;
      readonly RewardedAds ads;
      readonly MiniGamesCfg cfg;
      readonly IRxVal<bool> bannerIsShowing;
      readonly UnlockedFeatures unlockedFeatures;
      readonly CarMaterialFactory carMaterialFactory;
      readonly CarAudioDataSO defaultCarAudio;
      const string ERROR_MESSAGE_TO_USER = "Sorry, an error has occured. We have been notified and will fix this issue as soon as we can!";

      public void Dispose() {}

      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
      public UIClickForwarder buyAllContent => backing.buyAllButton;
      public bool buyAllContentActive {
        get => buyAllContent.gameObject.activeSelf;
        // The button can only become visible when monetization is enabled. Setting true with
        // monetization off still hides it.
        set => buyAllContent.gameObject.SetActive(cfg.monetizationEnabled && value);
      }
      public bool buyAllContentHasPrice => false;
      
      /// <summary>
      /// Stored as a byte under a player pref key. Its default is one of MatchShapes, Memory or
      /// BalloonPopping, picked at random when this field is initialized.
      /// </summary>
      readonly PrefVal<MiniGameType> randomlyUnlocked = PrefVal.player.custom("randomly-unlocked-minigame", 
          new [] {MiniGameType.MatchShapes, MiniGameType.Memory, MiniGameType.BalloonPopping}.random().__unsafeGetValue,
          MiniGameType_.rw);

      public Init(
        MiniGamesScreen backing, LoadingCoverBinding.Init loading,
        NonEmpty<ImmutableList<CarBinding>> cars, com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
        Camera mainCamera, LazyVal<DialogFactory> dialogFactory,
        MiniGamesCfg cfg, RewardedAds ads, UnlockedFeatures unlockedFeatures, IRxVal<bool> bannerIsShowing,
        CarMaterialFactory carMaterialFactory, CarAudioDataSO defaultCarAudio
      ) : base(ScreensEnum.MiniGames) {
        this.backing = backing; this.loading = loading; 
        this.eventStream = eventStream; this.mainCamera = mainCamera; 
        this.dialogFactory = dialogFactory; this.cars = cars;
        this.ads = ads; this.cfg = cfg; this.unlockedFeatures = unlockedFeatures; this.bannerIsShowing = bannerIsShowing;
        this.carMaterialFactory = carMaterialFactory; this.defaultCarAudio = defaultCarAudio;
        
        buyAllContentActive = cfg.monetizationEnabled;
        // The last argument says whether the button may be locked. Coloring and Puzzle pass false,
        // so here they never require a video.
        setupButton(backing.matchShapes.button, MiniGameType.MatchShapes, true);
        setupButton(backing.memory.button, MiniGameType.Memory, true);
        setupButton(backing.balloonPopping.button, MiniGameType.BalloonPopping, true);
        setupButton(backing.coloring.button, MiniGameType.Coloring, false);
        setupButton(backing.puzzle.button, MiniGameType.Puzzle, false);
      }

      void setupButton(MiniGameSelectButton button, MiniGameType gameType, bool lockEnabled) {
          // The lock is dropped for the randomly unlocked game. If the pref holds Memory, the
          // Memory button gets lockEnabled false even though true was passed in.
          setupLockableButton(button, lockEnabled && gameType != randomlyUnlocked.value, this.analyticsScreenName(), () => runGame(gameType));
      }
      /// <summary>
      /// Matches setupLockableButton's signature so that method can be handed to the Puzzle and
      /// Coloring screens, which gate their own buttons the same way.
      /// </summary>
      public delegate void SetupMiniGameLockableButtonFn(MiniGameSelectButton button, bool lockEnabled, string analyticsScreenName, Action run);
      void setupLockableButton(MiniGameSelectButton button, bool lockEnabled, string analyticsScreenName, Action run) {
        // The lock state tracks unlockedFeatures reactively only when locking applies and
        // rewarded-video monetization is on. Otherwise it is a constant false.
        var shouldRequireRewarded = lockEnabled && cfg.rewardedVideoMonetizationEnabled
          ? unlockedFeatures.rewardedVideosEnabled
          : RxVal.cached(false);
        // The subscription is bound to backing's game object, and the lock image mirrors the
        // current requirement.
        shouldRequireRewarded.subscribe(backing.gameObject, require => button.lockedImage.SetActive(require));

        // The requirement is read at click time. If it is true, a rewarded ad is shown and the
        // game runs only if the video was watched. If it is false, the future completes at once
        // with true and the game runs.
        button.onClick.subscribe(backing.gameObject, _ =>
          shouldRequireRewarded
            .value
            .opt(() => 
                ads.showRewarded(analyticsScreenName).map(result => result.videoWatched))
            .flatten()
            .getOrElse(Future.successful(true))
            .onComplete(unlocked => { if (unlocked) run(); })
        );
      }

      /// <summary>
      /// Loads the scene under the loading cover and turns its component into a screen with create,
      /// which may return an error instead.
      /// </summary>
      Future<Either<ErrorMsg, GameUsableScreen>> loadWithNonEmptyCars<BindingType>(
        RuntimeSceneRefWithComponent<BindingType> miniGameSceneRef,
        Fn<BindingType, Either<ErrorMsg, GameUsableScreen>> create
      ) where BindingType : MonoBehaviour =>
        loadMiniGameScene(miniGameSceneRef).map(create);

      /// <summary>
      /// Memory and MatchShapes creation can fail with an ErrorMsg, so their success side is
      /// upcast. BalloonPopping builds its screen directly, and Puzzle and Coloring wrap theirs in
      /// a success value.
      /// </summary>
      Future<Either<ErrorMsg, GameUsableScreen>> createMiniGameScreen(MiniGameType type) {
        switch (type) {
          case MiniGameType.Memory:
            return loadWithNonEmptyCars(backing.memory.sceneRef,
                        binding => MemoryScreenBinding.Init.create(cars, binding, eventStream, backing.memory.sceneRef, loading, carMaterialFactory)
                            .mapRight(a => a.upcast<MemoryScreenBinding.Init, GameUsableScreen>())
            );
          case MiniGameType.MatchShapes:
            return loadWithNonEmptyCars(backing.matchShapes.sceneRef,
                        binding => MatchShapesScreenBinding.Init.create(cars, binding, eventStream, backing.matchShapes.sceneRef,
                                                                        loading, bannerIsShowing, carMaterialFactory)
                            .mapRight(a => a.upcast<MatchShapesScreenBinding.Init, GameUsableScreen>())
            );
          case MiniGameType.BalloonPopping:
            return loadWithNonEmptyCars(backing.balloonPopping.sceneRef,
                        binding => new BalloonPoppingScreenBinding.Init(binding, eventStream, cars, backing.balloonPopping.sceneRef,
                            loading, carMaterialFactory, defaultCarAudio));

          case MiniGameType.Puzzle:
            return loadMiniGameScene(backing.puzzle.sceneRef)
                    .map(binding => F.right((GameUsableScreen)new PuzzleSelectionScreenBinding.Init(binding, eventStream, backing.puzzle.sceneRef, loading,
                        setupLockableButton)));

          case MiniGameType.Coloring:
            return loadMiniGameScene(backing.coloring.sceneRef)
                    .map(binding => F.right((GameUsableScreen) new ColoringBookBinding.Init(binding, eventStream, backing.coloring.sceneRef, setupLockableButton)));
        }
        // Reached by any value outside the five enum members, such as a cast byte 7.
        throw new ArgumentOutOfRangeException("type", type, null);
      }

      static class MiniGameType_ {
        /// <summary>
        /// Stores the enum as its byte value, e.g. BalloonPopping as 2, so the enum order must stay
        /// stable for saved prefs.
        /// </summary>
        public static readonly ISerializedRW<MiniGameType> rw =
          SerializedRW.byte_.map(a => ((MiniGameType) a).some(), (MiniGameType a) => (byte) a);
      }

      /// <summary>
      /// A success result goes to switchToMiniGameScreen, and a failure goes to the error dialog.
      /// </summary>
      void runGame(MiniGameType type) {
        // If it's already loading, it's too late to decide :)
        if (loading.isActive.value) return;

        createMiniGameScreen(type)
          .onComplete(e => e.voidFold(
            msg => logMiniGameError(msg, dialogFactory.strict),
            switchToMiniGameScreen
          ));
      }

      /// <summary>
      /// The user sees only the fixed message with a Close button, while the detailed message goes
      /// to the log.
      /// </summary>
      static void logMiniGameError(ErrorMsg errorMessage, DialogFactory dialogFactory) {
        dialogFactory.createShortInfo(ERROR_MESSAGE_TO_USER, "Close", ModalDialog.ButtonType.NEGATIVE);
        Log.d.error(errorMessage.s);
      }

      public override void onEnter() {
        base.onEnter();
        // Undoes the disabling done in switchToMiniGameScreen when the player comes back to this
        // screen.
        mainCamera.enabled = true;
      }

      void switchToMiniGameScreen(GameUsableScreen miniGameScreen) {
        mainCamera.enabled = false;
        eventStream.push(new ScreenEventChangeToScreen(miniGameScreen));
      }

      /// <summary>
      /// Each load is paired with a finish: the cover is ended when the future completes, whatever
      /// the result. runGame and handleBack read the cover's state to ignore clicks and back
      /// presses meanwhile.
      /// </summary>
      Future<A> loadMiniGameScene<A>(RuntimeSceneRefWithComponent<A> sceneRef) where A : MonoBehaviour {
        loading.startedLoading();
        var future = sceneRef.load();
        future.onComplete(_ => loading.finishedLoading());
        return future;
      }

      /// <summary>
      /// Back is swallowed while a scene is loading.
      /// </summary>
      public override bool handleBack() => loading.isActive.value || base.handleBack();

      public override GameObject gameObject => backing.gameObject;
    }

    public enum MiniGameType : byte {
      Memory, MatchShapes, BalloonPopping, Puzzle, Coloring
    }

    /// <summary>
    /// Returns None when enough cars are given. For example, 3 cars against 4 required gives an
    /// error saying "(given 3, required 4)".
    /// </summary>
    public static Option<ErrorMsg> validate(MiniGameType type, NonEmpty<ImmutableList<CarBinding>> cars, int requiredCarCount) {
      return cars.a.Count >= requiredCarCount
        ? Option<ErrorMsg>.None
        : F.some(new ErrorMsg(
            $"{type} was given insufficient number of cars " +
            $"(given {cars.a.Count}, required {requiredCarCount})."
          ));
    }

    // Runtime refs to screens.

    [System.Serializable]
    sealed class MemoryGameRef : MiniGameButtonWithRuntimeSceneRef<MemoryGameSceneRef> {}
    [System.Serializable]
    sealed class PuzzleGameRef : MiniGameButtonWithRuntimeSceneRef<PuzzleSelectionSceneRef> {}
    [System.Serializable]
    sealed class ColoringGameRef : MiniGameButtonWithRuntimeSceneRef<ColoringBookSceneRef> {}
    [System.Serializable]
    sealed class BalloonPopingGameRef : MiniGameButtonWithRuntimeSceneRef<BalloonPopingGameSceneRef> {}
    [System.Serializable]
    sealed class MatchShapesGameRef : MiniGameButtonWithRuntimeSceneRef<MatchShapesGameSceneRef> {}

    public MemoryGameSceneRef memoryRef => memory.sceneRef;
    public PuzzleSelectionSceneRef puzzleRef => puzzle.sceneRef;
    public BalloonPopingGameSceneRef balloonRef => balloonPopping.sceneRef;
    public MatchShapesGameSceneRef matchRef => matchShapes.sceneRef;
    public ColoringBookSceneRef coloringSceneRef => coloring.sceneRef;
    /// <summary>
    /// Returns the same reference as puzzleRef.
    /// </summary>
    public PuzzleSelectionSceneRef puzzleSelectionSceneRef => puzzle.sceneRef;
  }
}

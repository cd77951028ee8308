using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.modules.screen_controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// The screen after a level: its buttons (home, play again, next level, level map and, where there is one, the car
  /// select) show once the screen has shown the result, and it asks the game to show an interstitial ad and the
  /// rate-us mascot.
  /// </summary>
  public abstract class LevelFinishedScreenBase : ScreenBehaviour {
    [SerializeField, NotNull] GameObject _buttons;
    [SerializeField, NotNull] UIClickForwarder _home, _restart, _next, _levelSelect;
    [SerializeField, CanBeNull] UIClickForwarder _carSelect;

    public abstract class Init : DefaultScreen, GameUsableScreen, ScreensBinding.IWorldBoundedScreen {
      readonly LevelFinishedScreenBase backing;
      protected readonly IObserver<ScreenEvent> eventStream;
      protected readonly DisposableTracker screenTracker = new DisposableTracker();
      protected readonly Subject<CarsSkinModel> _selectNewCar = new Subject<CarsSkinModel>();
      readonly Subject<Unit> _showInterstitial = new Subject<Unit>(), _showRateUs = new Subject<Unit>();
      bool firstTimeExperience, levelWon;

      /// <summary>The player chose to play with a car they just won.</summary>
      public IObservable<CarsSkinModel> selectNewCar => _selectNewCar;
      public IObservable<Unit> showInterstitial => _showInterstitial;
      public IObservable<Unit> showRateUs => _showRateUs;
      public override GameObject gameObject => backing.gameObject;
      public string analyticsScreenName() => IScreenExts.analyticsScreenName(this);

      /// <summary>What the home button asks for.</summary>
      protected abstract ScreenEvent onHomeClicked { get; }

      protected Init(LevelFinishedScreenBase backing, IObserver<ScreenEvent> eventStream) : base(ScreensEnum.LevelFinished) {
        this.backing = backing;
        this.eventStream = eventStream;
        backing._home.onClick.subscribe(screenTracker, _ => eventStream.push(onHomeClicked));
        backing._restart.onClick.subscribe(screenTracker, _ =>
          eventStream.push(ScreenEventRestartClicked.instance(firstTimeExperience))
        );
        backing._next.onClick.subscribe(screenTracker, _ => eventStream.push(ScreenEventNextLevelClicked.instance));
        backing._levelSelect.onClick.subscribe(screenTracker, _ => eventStream.push(ScreenEventLevelSelectClicked.instance));
        foreach (var carSelect in F.opt(backing._carSelect))
          carSelect.onClick.subscribe(screenTracker, _ => eventStream.push(ScreenEventCarSelectClicked.instance));
      }

      /// <summary>Readies the screen for a level's result: the buttons wait until the result is shown.</summary>
      public virtual void prepareForShowingBase(LevelCompletedNormalData data) {
        firstTimeExperience = data.firstTimeExperience;
        levelWon = data.commonData.state.isWon();
        backing._buttons.SetActive(false);
      }

      /// <summary>The buttons show; "next level" only after a won level.</summary>
      protected void showButtons() {
        backing._buttons.SetActive(true);
        backing._next.gameObject.SetActive(levelWon);
      }

      protected void showInterstitialAd() => _showInterstitial.push(F.unit);

      /// <summary>The rate-us mascot may come after a won level.</summary>
      protected void showRateUsDialog() {
        if (levelWon) _showRateUs.push(F.unit);
      }

      public virtual void diposeWorldBoundedScreen() => screenTracker.Dispose();
      public void Dispose() { }
      public virtual Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
    }
  }
}

/*
 * Builds the start screen's content once and routes its clicks into the shared screen event
 * stream. The constructor places an optional logo and shifts the play button by that logo's
 * offset. An optional factory puts the mini-games button in one of two places. A set of objects is
 * hidden while everything is unlocked, and the more games button stays hidden until
 * setTLPXPromoVisible shows it. Promoted games fill the screen's spots when their config future
 * completes. The tracker holds the subscriptions and the spot bindings, and Dispose releases them
 * all.
 */
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Init;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.MoreGames;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>
  /// The first screen: the game's logo and play button, settings, the cross-promoted games and the "more games"
  /// button, and the mini-games button when the mini-games are on. Back asks whether to quit.
  /// </summary>
  public class StartScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder _start;
    [SerializeField, NotNull] Image _playIcon;
    [SerializeField, NotNull] RectTransform _settings;
    [SerializeField, NotNull] RectTransform _logoParent;
    [SerializeField, NotNull] UIClickForwarder _moreGames;
    /// <summary>
    /// Spots are filled in array order from the config's app list.
    /// </summary>
    [SerializeField, NotNull] GamePlaceBinding[] _xpromoSpots = new GamePlaceBinding[0];
    [SerializeField, NotNull] RectTransform _miniGamesSmall, _miniGamesLarge;
    [SerializeField, NotNull] GameObject[] _hiddenWhenEverythingUnlocked = new GameObject[0];

    public class Init : DefaultScreen, GameUsableScreen {
      /// <summary>Puts the mini-games button under the small or the large place for it, and gives the one used.</summary>
      public delegate RectTransform CreateMiniGameButton(RectTransform small, RectTransform large);

      readonly StartScreen backing;
      readonly IObserver<ScreenEvent> eventStream;
      readonly DisposableTracker tracker = new DisposableTracker();

      public UIClickForwarder start => backing._start;
      public RectTransform settings => backing._settings;
      public override GameObject gameObject => backing.gameObject;
      public override bool backButtonEnabled => false;

      public Init(
        StartScreen backing, IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromoConfig,
        Option<LogoUIBinding> logoUiPrefab, Sprite playIcon, IObserver<ScreenEvent> eventStream,
        Option<GreedyGamePromotion.Init> ggPromotion, Option<CreateMiniGameButton> createMiniGameButton,
        UnlockedFeatures unlockedFeatures
      ) : base(ScreensEnum.Start) {
        this.backing = backing;
        this.eventStream = eventStream;
        backing._playIcon.sprite = playIcon;

        foreach (var prefab in logoUiPrefab) {
          var logo = Object.Instantiate(prefab, backing._logoParent, false);
          var playTransform = (RectTransform) backing._start.transform;
          // The offset is added to the button's current position; the option holds at most one
          // logo, so it is applied once per construction.
          playTransform.anchoredPosition += logo.playButtonOffset;
        }

        // Both places start hidden; the factory returns the one it used and only that one is
        // shown, so with no factory neither shows.
        backing._miniGamesSmall.gameObject.SetActive(false);
        backing._miniGamesLarge.gameObject.SetActive(false);
        foreach (var create in createMiniGameButton)
          create(backing._miniGamesSmall, backing._miniGamesLarge).gameObject.SetActive(true);

        unlockedFeatures.unlockedAllWorldsAndCars.subscribe(tracker, unlocked => {
          // These objects show while the value is false and hide once it turns true; the callback
          // reruns on every change.
          foreach (var go in backing._hiddenWhenEverythingUnlocked) go.SetActive(!unlocked);
        });

        backing._moreGames.gameObject.SetActive(false);
        backing._moreGames.onClick.subscribe(tracker, _ => eventStream.push(new ScreenEventMoreGamesClicked(this)));

        foreach (var spot in backing._xpromoSpots) spot.gameObject.SetActive(false);
        xpromoConfig.future.onComplete(config => {
          // The loop stops at the shorter of the two arrays: 3 spots and 5 apps fill 3 spots,
          // while 3 spots and 2 apps leave the third spot hidden as set above.
          for (var i = 0; i < backing._xpromoSpots.Length && i < config.apps.Length; i++) {
            var app = config.apps[i];
            var spot = backing._xpromoSpots[i];
            spot.gameObject.SetActive(true);
            // The constant false keeps the new badge off on these spots; a click pushes a more
            // games event carrying the app and its icon future.
            tracker.track(LORVARELMoreGamesScreen.InitBase.prepareButtonForStartScreen(
              config.shared, app, spot, RxVal.cached(false),
              iconF => eventStream.push(new ScreenEventMoreGamesClicked(
                this, new ScreenEventMoreGamesClicked.XPromoGameData(app, iconF)
              ))
            ));
          }
        });
      }

      /// <summary>Shows or hides the "more games" button.</summary>
      public void setTLPXPromoVisible(bool visible) => backing._moreGames.gameObject.SetActive(visible);

      /// <summary>Back on the start screen asks whether to quit the game.</summary>
      public override bool handleBack() {
        // Returning true marks back as handled here; the quit question comes from whoever listens
        // for this event.
        eventStream.push(StartScreenBack.instance);
        return true;
      }

      public void Dispose() => tracker.Dispose();
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
    }
  }
}

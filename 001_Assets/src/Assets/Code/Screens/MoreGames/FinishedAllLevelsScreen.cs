using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.MoreGames {
  /// <summary>
  /// Shown after the last level of the last world: the player finished the game; it offers the maker's other games
  /// or going home, and plays its voice-over when shown.
  /// </summary>
  public class FinishedAllLevelsScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder _moreGames, _home;

    public class Init : DefaultScreen, GameUsableScreen {
      readonly FinishedAllLevelsScreen backing;
      readonly Option<SoundInfo> finishedAllLevelsSound;
      readonly DisposableTracker tracker = new DisposableTracker();

      public override GameObject gameObject => backing.gameObject;

      public Init(
        FinishedAllLevelsScreen backing, IObserver<ScreenEvent> eventStream, Option<SoundInfo> finishedAllLevelsSound
      ) : base(ScreensEnum.FinishedAllLevels) {
        this.backing = backing;
        this.finishedAllLevelsSound = finishedAllLevelsSound;
        backing._moreGames.onClick.subscribe(tracker, _ => eventStream.push(new ScreenEventMoreGamesClicked(this)));
        backing._home.onClick.subscribe(tracker, _ => eventStream.push(ScreenEventHomeClicked.instance));
      }

      public override void onEnter() {
        base.onEnter();
        finishedAllLevelsSound.playIfSet();
      }

      /// <summary>The screen is made once and shown again after the screen controller disposes it (on leaving the
      /// history): it keeps what it subscribed to.</summary>
      public void Dispose() { }
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
    }
  }
}

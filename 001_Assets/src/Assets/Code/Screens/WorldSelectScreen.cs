using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.Customizable;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.UI;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Code.Init.ScreensInitPart;

namespace Assets.Code.Screens {
  /// <summary>
  /// The worlds, a button each (and the mini-games' world button when they are shown here), scrolled by touch or
  /// by the gamepad's triggers.
  /// </summary>
  public class WorldSelectScreen : ScreenBehaviour {
    [SerializeField, NotNull] WorldButton _worldButtonPrefab;
    [SerializeField, NotNull] RectTransform _worldsParent;
    [SerializeField, NotNull] ControllerScrollingGameObject _controllerScrolling;
    [SerializeField, NotNull] GameObject[] _noAdsMentions = new GameObject[0];

    public class Init : DefaultScreen, GameUsableScreen {
      readonly WorldSelectScreen backing;
      readonly DisposableTracker tracker = new DisposableTracker();
      readonly ControllerScrollingGameObject.Init controllerScrolling;

      /// <summary>The world whose button was clicked.</summary>
      public readonly IObservable<WorldModel> worldClick;
      public override GameObject gameObject => backing.gameObject;

      public Init(
        WorldSelectScreen backing, ImmutableArray<WorldModel> worlds, Camera canvasCamera,
        IRxVal<ScreenPosition> mouse, Option<CreateMiniGamesWorldFn> createMiniGamesWorldFn,
        CarMaterialFactory carMaterialFactory
      ) : base(ScreensEnum.WorldSelect) {
        this.backing = backing;
        var buttons = worlds.Select((world, idx) => {
          var button = Object.Instantiate(backing._worldButtonPrefab, backing._worldsParent, false);
          button.gameObject.SetActive(true);
          return new WorldButton.Init(button, world, idx + 1, carMaterialFactory).onClick.map(_ => world);
        }).ToArray();
        worldClick = buttons.joinAll();
        backing._worldButtonPrefab.gameObject.SetActive(false);

        foreach (var create in createMiniGamesWorldFn) tracker.track(create(backing._worldsParent)._2);

        controllerScrolling = new ControllerScrollingGameObject.Init(
          backing._controllerScrolling, canvasCamera, mouse, F.none<CustomScrollRect>()
        );
        tracker.track(controllerScrolling);
      }

      public override void onEnter() {
        base.onEnter();
        controllerScrolling.setEnabled(true);
      }

      public override void disable() {
        controllerScrolling.setEnabled(false);
        base.disable();
      }

      /// <summary>Ads are off: the worlds no longer say that buying removes them.</summary>
      public void disableNoAds() {
        foreach (var mention in backing._noAdsMentions) mention.SetActive(false);
      }

      /// <summary>The screen is made once and shown again after the screen controller disposes it (on leaving the
      /// history): it keeps what it subscribed to.</summary>
      public void Dispose() { }
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
    }
  }
}

using System;
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// The pony flavour's screens: the pony dress-up screen takes the car select's place. The start (or a world, when
  /// there is a world select) leads to it, and its play button rides the world's pony (its first car) to the level
  /// select. Pony has no coins, so there is no buy-coins dialog.
  /// </summary>
  public class ScreensInitPartPony : ScreensInitPart {
    public readonly PonyCustomizeScreen.Init ponyScreen;

    public ScreensInitPartPony(ScreensInitPartArgs args, PonyCustomizeScreen.Init ponyScreen)
      : base(args, new[] { F.lazyLift((IScreen<ScreensEnum>) ponyScreen) }) {
      this.ponyScreen = ponyScreen;
    }

    public override void init(
      Camera canvasCamera, ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens,
      Promise<Fn<CurrentScreenInfo>> screenDataP, ITiming timing,
      IRxVal<bool> subscribedToValsaViaKids, IRxRef<float> cameraBackgroundScale,
      DataCollectionConsent lawSet
    ) {
      base.init(
        canvasCamera, controllerMouseCursor, cmcInScreens, screenDataP, timing, subscribedToValsaViaKids,
        cameraBackgroundScale, lawSet
      );
      ponyScreen.play.onClick.subscribe(ponyScreen.gameObject, _ => {
        analytics.report(new AE_UIButtonClick("Play", selectedWorld.value.name));
        selectACar(selectedWorld.value.carsSkinModels.a.First());
      });
    }

    protected override GameUsableScreen onStartClickChangeScreen {
      get { return useWorldSelectScreen ? base.onStartClickChangeScreen : ponyScreen; }
    }

    protected override GameUsableScreen onWorldSelectClickChangeScreen => ponyScreen;

    protected override Option<BuyCoinsDialog> createBuyCoinsDialog() => F.none_;
  }
}

using System;
using System.Collections;
using System.Reflection;
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using com.beltelor.LORVARELGame.tlpiab;
using GoogleMobileAds.StandIn;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests.Play {
  /// <summary>
  /// A level started as the game starts it: the host's scene and loader, a first session's play on the start screen
  /// (which goes into the world's first level), frames run until the play screen has its level.
  /// </summary>
  public abstract class PlayTest : EngineTest {
    protected Host.Game game;
    protected PlayScreen.Init.LevelInit play => PlayScreen.instance.get;
    protected BaseCar car => play.car;
    protected WorldBinding world => game.loader.GetComponent<Main>().gameData.worlds[0];

    protected PlayTest() { // a fresh store account and ad network, and no open dialogs, as a new start finds them
      StoreAccount.reset();
      AdMobServer.reset();
      ((IList) typeof(ModalDialog).GetField("dialogList", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)).Clear();
    }

    /// <summary>The game started in the flavour; before the start, setUp may change the scene the host built.</summary>
    protected void startLevel(string flavor = "fkrs", Action setUp = null) {
      Environment.SetEnvironmentVariable("KIDSRACER_FLAVOR", flavor);
      game = new Host.Game(FKRsGeneratedBuildInfo.flavor);
      setUp?.Invoke();
      if (!game.runUntilStarted()) throw new Exception("the game did not start");
      game.click("Main/screens/start/_start");
      for (var i = 0; i < 100 && game.screen != "Play"; i++) game.frames(1);
    }

    /// <summary>Where the play UI is.</summary>
    protected const string playUI = "Main/screens/play/playUIParent/playUIPrefab(Clone)";

    /// <summary>Holds the play UI's button (its path under the play UI) down for n frames.</summary>
    protected void hold(string button, int n) {
      game.press($"{playUI}/{button}");
      game.frames(n);
      Mouse.release();
      game.frames(1);
    }

    public override void Dispose() {
      Environment.SetEnvironmentVariable("KIDSRACER_FLAVOR", null);
      base.Dispose();
    }
  }
}

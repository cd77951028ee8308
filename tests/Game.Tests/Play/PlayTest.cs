using System;
using Assets.Code;
using Assets.Code.Screens;
using Game.Tests.Menus;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests.Play {
  /// <summary>
  /// A level started as the game starts it: the host's scene and loader, the world select, the first world's car and
  /// its first level picked on the level select; setUp may first change what the host built (the world's vehicle).
  /// </summary>
  public abstract class PlayTest : MenuTest {
    protected PlayScreen.Init.LevelInit play => PlayScreen.instance.get;
    protected BaseCar car => play.car;
    protected WorldBinding world => game.loader.GetComponent<Main>().gameData.worlds[0];

    protected void startLevel(string flavor = "fkrs", Action setUp = null, bool phone = false) {
      start(flavor, phone);
      setUp?.Invoke();
      gotoWorldSelect();
      playFirstLevel();
    }

    /// <summary>Holds the play UI's button (its path under the play UI) down for n frames.</summary>
    protected void hold(string button, int n) {
      game.press(playUI + button);
      game.frames(n);
      Mouse.release();
      game.frames(1);
    }

    /// <summary>The car meets the collider, as the physics engine tells it.</summary>
    protected void meet(Collider2D other) => car.body.SendMessage("OnTriggerEnter2D", other);
  }
}

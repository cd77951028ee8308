using System;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.CarVisuals;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Game.Tests.Menus;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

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
      if (flavor == "pony") { // the pony's dress-up leads to the levels
        click("start/_start");
        Assert.True(game.click("ponyScreenPrefab(Clone)/play"));
        game.frames(2);
        click(levels, 0, frames: 100);
        Assert.Equal("Play", game.screen);
      }
      else {
        gotoWorldSelect();
        playFirstLevel();
      }
    }

    /// <summary>A level of the world given the car and play UI types; parts adds to the car's prefab.</summary>
    protected void drive(Type carType, Type hud, Action<BaseCar, PlayUI> parts = null, string flavor = "fkrs") =>
      startLevel(flavor, () => {
        Host.Scene.vehicle(world, carType, hud);
        parts?.Invoke(world.carPhysics, world.playUIPrefab);
      });

    /// <summary>The world's car's sprites prefab.</summary>
    protected static CarSprites carSprites => Resources.Load<CarsGroup>("World Cars/world1").cars[0].sprites;

    /// <summary>The prefab of the car's body part (which its sprites spawn).</summary>
    protected static CarPartSprites bodyPart => Resources.Load<CarPartSpritesReference>(
      "CarParts/" + get<CarSprites.BodyPlacement>(carSprites, "_bodyPlacement").defaultPart.guid).reference;

    /// <summary>An animation of the car's body part (it runs them as the car drives).</summary>
    protected static T bodyAnimation<T>() where T : CarAnimationBase {
      var animation = (T) Host.Scene.prefab(typeof(T), typeof(T).Name, bodyPart.transform);
      set(bodyPart, "carAnimations", new CarAnimationBase[] { animation });
      if (animation is MultipleCarAnimationsBase) Host.Scene.animated(get<SkeletonAnimation>(animation, "skeletonAnimation"), "idle");
      return animation;
    }

    /// <summary>Holds the play UI's button (its path under the play UI) down for n frames.</summary>
    protected void hold(string button, int n) {
      game.press(playUI + button);
      game.frames(n);
      Mouse.release();
      game.frames(1);
    }

    /// <summary>The car's back wheel stays on the ground, each frame.</summary>
    protected void onGround() {
      var ground = new Collision2D(collider("ground"), null);
      game.onFrame += () => ((BaseCarWithWheels) car).leftWheel.SendMessage("OnCollisionStay2D", ground);
    }

    /// <summary>The car meets the collider, as the physics engine tells it.</summary>
    protected void meet(Collider2D other) => car.body.SendMessage("OnTriggerEnter2D", other);
  }
}

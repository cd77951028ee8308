using System.Linq;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Screens;
using Assets.Code.Spine;
using Assets.modules.code_events_fkr.Triggers;
using Assets.MiniScripts.PlayerCarEffects;
using Code.Cars.events;
using com.beltelor.LORVARELGame.Configuration;
using GoogleMobileAds.StandIn;
using Spine.Unity;
using UnityEngine.Events;
using UnityEngine;
using Xunit;

namespace Game.Tests.Play {
  public class LevelTests : PlayTest {
    // Job 26: a level picked on the level select has the car at its start; the go button drives it, the camera
    // follows, a coin it meets is collected; the finish line ends the level on the level-finished screen
    [Fact]
    public void aLevelPickedOnTheLevelSelectIsDrivenToItsFinish() {
      startLevel();
      // A picked level places the car at the origin.
      near(Vector3.zero, car.transform.position);
      hold("goZone", 20);
      Assert.True(car.body.velocity.x > 0, $"{car.body.velocity}");
      // The car is moved to x 50, where the coin is met, so the camera that follows it ends up
      // past 50.
      car.body.transform.position = new Vector3(50, 0);
      var coin = collider("coin", tag: "coin");
      meet(coin);
      game.frames(2);
      Assert.False(coin.gameObject.activeSelf);
      Assert.Equal(1u, play.getCollectibleRx(PlayScreen.Collectible.COINS).value);
      var camera = game.loader.GetComponent<Main>().mainCamera.transform.position;
      Assert.True(camera.x > 50, $"{camera}");

      var finish = GameObject.Find("Level/Finish").GetComponent<Collider2D>();
      meet(finish);
      game.frames(5);
      // Only one level_finished event is expected, with won True, so the second crossing must not
      // finish the level again.
      meet(finish); // crossed again before the level ends: counted once
      game.frames(50);
      Assert.Equal("LevelFinished", game.screen);
      Assert.Equal(new[] { "True" }, events("level_finished").Select(e => e["won"]));
    }

    // A first session's play on the start screen goes straight into the first world's first level, with its first car
    [Fact]
    public void aFirstSessionsPlayGoesStraightIntoTheFirstLevel() {
      start(first: true);
      click("start/_start", 20);
      Assert.Equal("Play", game.screen);
      Assert.Equal("world1 Level 1", events("level_started")[0]["level"]);
    }

    // A boost pad the car's body meets raises its top speed by the pad's multiplier for the pad's time, once
    [Fact]
    public void aBoostPadRaisesTheCarsTopSpeedForItsTimeOnce() {
      startLevel();
      var pad = new GameObject("boost").AddComponent<CarBoostOnTrigger>();
      pad.speedMultiplier = 2;
      pad.boostDuration = 1;
      // The trigger is sent by message, as the physics engine would, with the car body's own
      // collider.
      pad.SendMessage("OnTriggerEnter2D", car.body.GetComponent<Collider2D>());
      Assert.Equal(2 * car.maxSpeed, car.calculatedMaxSpeed);
      // 51 frames take the boost past its one-second duration, and the top speed falls back to the
      // car's own.
      game.frames(51);
      Assert.Equal(car.maxSpeed, car.calculatedMaxSpeed);
      // The same pad met again adds no boost: it works once.
      pad.SendMessage("OnTriggerEnter2D", car.body.GetComponent<Collider2D>());
      Assert.Equal(car.maxSpeed, car.calculatedMaxSpeed);
    }
  
    // Job 56: a skeleton animated only while it is seen (the pony's, here) keeps animating through the level, where
    // it is rendered each frame
    [Fact]
    public void aSkeletonAnimatedOnlyWhileSeenKeepsAnimating() {
      SkeletonAnimation pony(object c) => get<SkeletonAnimation>(c, "ponyAnimation");
      startLevel("pony", () => pony(world.carPhysics).gameObject.AddComponent<SpineAnimateOnlyVisible>());
      // Track 0's time must grow over ten frames, which shows the animation is not paused while
      // rendered.
      var time = pony(car).state.GetCurrent(0).TrackTime;
      game.frames(10);
      Assert.True(pony(car).enabled && pony(car).state.GetCurrent(0).TrackTime > time);
    }

    // Job 37: the car's HP, lost through a level's script, reaches its effects; at no HP it is lost and a watched
    // video revives it at the last revive point it passed with its HP back; lost again with no video, the level ends
    [Fact]
    public void aCarOutOfHpIsRevivedByAVideoAndTheLevelEndsWhenItIsLostAgain() {
      // A rewarded ad is filled first, so the revive popup has a video to show.
      AdMobServer.fill(LORVARELConfig.shippedAdmob.rewardedId);
      // Starting at 2 HP, two losses of 1 bring the car to none.
      startLevel(phone: true, setUp: () => Host.Scene.some(world, "_playerStartingHp", 2));
      var script = new GameObject("level script");
      var functions = script.AddComponent<CarFunctions>();
      var gameOver = new UnityEvent();
      gameOver.AddListener(functions.gameOver);
      // The object is inactive while its HP events are set, so they are in place before it is
      // enabled.
      script.SetActive(false);
      set(script.AddComponent<CarEvents>(), "onHpChanged", new CarEventOnHpChange[] { add<DoUnityEventOnHp>(script, ("onHp", 0), ("evt", gameOver)) });
      script.SetActive(true);

      // At x 60 the last revive point passed is the one at x 50, where the car should come back.
      car.body.transform.position = new Vector3(60, 0);
      functions.addHealth(-1);
      game.frames(2);
      // One HP left: still playing.
      Assert.Equal("Play", game.screen);
      functions.addHealth(-1);
      game.frames(2);
      Assert.Equal(PlayScreen.PlayState.REVIVING, play.playState.value);
      click(S + "play/reviveParent/revivePopupPrefab(Clone)/_watchAd");
      // The video must be watched to the end and closed before play resumes.
      AdMobServer.watchToEnd();
      AdMobServer.close();
      game.frames(5);
      Assert.Equal(PlayScreen.PlayState.PLAYING, play.playState.value);
      near(new Vector3(50, 0), car.body.transform.position);
      // The revived car has its starting 2 HP again.
      Assert.Equal(2u, car.healthOpt.get.currentHealth.value);

      // Lost again with no video, the level ends as lost.
      functions.gameOver();
      game.frames(50);
      Assert.Equal("LevelFinished", game.screen);
      Assert.Equal("False", events("level_finished")[0]["won"]);
    }
  
    // Job 38: a level's trigger calls the car functions once the car's body enters it (nothing else sets it off):
    // the controls go off and the camera stops following; the next one gives them back
    [Fact]
    public void aLevelsTriggersCallTheCarFunctionsWhenTheCarEntersThem() {
      startLevel();
      UnityEventOnTrigger trigger(bool on) {
        var go = inactive("trigger");
        var functions = go.AddComponent<CarFunctions>();
        var e = new UnityEvent();
        e.AddListener(() => functions.setControlsActive(on));
        e.AddListener(() => functions.setCameraMove(on));
        var t = add<UnityEventOnTrigger>(go, ("unityEvent", e));
        go.SetActive(true);
        return t;
      }
      var joint = car.body.GetComponent<WheelJoint2D>();
      var camera = game.loader.GetComponent<Main>().mainCamera.transform;
      var stop = trigger(false);
      // A rock and a wheel entering the trigger change nothing: driving still gives a negative
      // motor speed.
      stop.SendMessage("OnTriggerEnter2D", collider("rock"));
      stop.SendMessage("OnTriggerEnter2D", ((BaseCarWithWheels) car).leftWheel.GetComponent<Collider2D>());
      hold("goZone", 3);
      Assert.True(joint.motor.motorSpeed < 0);

      // Only the body entering turns the controls and the camera off. The car is then moved to x
      // 30 so a following camera would move.
      stop.SendMessage("OnTriggerEnter2D", car.body.GetComponent<Collider2D>());
      car.body.transform.position = new Vector3(30, 0);
      var at = camera.position;
      hold("goZone", 3);
      Assert.Equal(0, joint.motor.motorSpeed);
      Assert.Equal(at, camera.position);

      // A second trigger with true gives the controls and the camera back.
      trigger(true).SendMessage("OnTriggerEnter2D", car.body.GetComponent<Collider2D>());
      hold("goZone", 3);
      Assert.True(joint.motor.motorSpeed < 0 && camera.position.x > 30, $"{camera.position}");
    }

    // Job 38: a teleport the car's body enters (not its wheel) moves the car, its wheels with it, to its target and
    // sets the velocity of each of its bodies
    [Fact]
    public void aTeleportMovesTheCarWithItsWheelsToItsTarget() {
      startLevel();
      var teleport = new GameObject("teleport").AddComponent<CarTeleport>();
      var target = new GameObject("target").transform;
      target.position = new Vector3(40, 5);
      set(teleport, "target", target);
      Host.Scene.some(teleport, "setVelocityTo", new Vector2(3, 1));
      var wheeled = (BaseCarWithWheels) car;
      // A wheel entering leaves the car where it is.
      teleport.SendMessage("OnTriggerEnter2D", wheeled.leftWheel.GetComponent<Collider2D>());
      near(Vector3.zero, car.body.position);
      teleport.SendMessage("OnTriggerEnter2D", car.body.GetComponent<Collider2D>());
      // The body and both wheels all end at the target with the set velocity.
      foreach (var body in new[] { car.body, wheeled.leftWheel, wheeled.rightWheel }) {
        near(new Vector3(40, 5), body.position);
        near(new Vector3(3, 1), body.velocity);
      }
    }

    // Job 53: a force the car's wheel hits pushes the car's body, once within its cooldown
    [Fact]
    public void aForceTheCarsWheelHitsPushesItsBody() {
      startLevel();
      var force = new GameObject("spring").AddComponent<ForceOnCollision>();
      var wheel = ((BaseCarWithWheels) car).leftWheel.GetComponent<Collider2D>();
      var hit = new Collision2D(wheel, force.gameObject.AddComponent<BoxCollider2D>());
      var before = car.body.velocity;
      force.SendMessage("OnCollisionEnter2D", hit);
      // The second hit falls within the cooldown, so the body gains 10 upward only once.
      force.SendMessage("OnCollisionEnter2D", hit);
      near(before + new Vector2(0, 10), car.body.velocity);
    }
  }
}

using Assets.Code.Screens.Bindings;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Play {
  /// <summary>The advanced flavour from its start: jobs 17 (its car select), 18 (its level map and level info), 27
  /// (the trials HUD) and 19 (its level-finished screen with stars and time).</summary>
  public class AdvancedTests : PlayTest {
    /// <summary>
    /// Path of the level-finished screen under the screens root.
    /// </summary>
    const string finish = S + "_finishScreenPrefab(Clone)/";

    [Fact]
    public void aWorldsCarAndLevelArePickedItIsDrivenWithTheTrialsHudAndEndsWithItsStarsAndTime() {
      start("advanced");
      gotoWorldSelect();
      clickWorld(0);
      click(carSelect + "carousel/buttonPrefab(Clone)");
      Assert.Equal("LevelSelect", game.screen);
      click(levels, 0, frames: 2);
      click(S + "_levelSelectScreenPrefab(Clone)/levelInfoPanel/playButton", 100);
      Assert.Equal("Play", game.screen);

      var joint = car.body.GetComponent<WheelJoint2D>();
      set(car, "disableMotorOnHighSpeed", true); // off only past the wheel's speed, either way
      foreach (var (button, forward) in new[] { ("rightButton", true), ("leftButton", false) }) { // gas, brake
        game.press(playUI + button);
        game.frames(5);
        // A negative motor speed drives forward. The gas button must give one and the brake button
        // a positive one.
        Assert.True(joint.motor.motorSpeed < 0 == forward && joint.motor.motorSpeed != 0 && joint.useMotor, $"{button}: {joint.motor.motorSpeed}");
        Mouse.release();
        game.frames(2);
      }
      finishLevel();
      bool star(string name) => get<GameObject>(GameObject.Find(finish + name).GetComponent<StarWithParticlesBinding>(), "_star").activeSelf;
      Assert.Equal((true, true, false), (star("star1"), star("star2"), star("star3"))); // won, in time, no backflip
      var time = GameObject.Find(finish + "timeText").GetComponent<Text>().text;
      // The time reads as m:ss.f and is under 10 s.
      Assert.Matches(@"^0:0\d\.\d$", time);
      // On a first finish, the best time equals this run's time.
      Assert.Equal("BEST " + time, GameObject.Find(finish + "bestTime").GetComponent<Text>().text);
    }
  }
}

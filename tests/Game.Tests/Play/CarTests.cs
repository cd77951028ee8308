using Assets.Code;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Play {
  public class CarTests : PlayTest {
    void turn(params float[] angles) {
      foreach (var z in angles) {
        car.body.transform.rotation = Quaternion.Euler(0, 0, z);
        game.frames(1);
      }
    }

    // Job 29: the go button turns a wheeled car's wheel motors and pushes it on; a full turn in the air counts a
    // backflip (nose up) or a frontflip, and riding on the back wheel a while a wheelie
    [Fact]
    public void aWheeledCarIsDrivenByItsWheelsAndItsStuntsAreCounted() {
      startLevel();
      var wheeled = (BaseCarWithWheels) car;
      var joint = car.body.GetComponent<WheelJoint2D>();
      game.press(playUI + "goZone");
      game.frames(5);
      Assert.True(joint.useMotor && joint.motor.motorSpeed < 0 && car.body.velocity.x > 0, $"{joint.motor.motorSpeed} {car.body.velocity}");
      Mouse.release();
      game.frames(2);
      Assert.Equal(0, joint.motor.motorSpeed);

      game.frames(5); // in the air
      turn(90, 180, 270, 0);
      turn(270, 180, 90, 0);
      Assert.Equal((1, 1), (wheeled.backflips.value, wheeled.frontflips.value));

      var ground = collider("ground");
      var onBackWheel = new Collision2D(ground, wheeled.leftWheel.GetComponent<Collider2D>());
      game.onFrame += () => wheeled.leftWheel.SendMessage("OnCollisionStay2D", onBackWheel);
      game.frames(60);
      Assert.Equal(0, wheeled.wheelies.value);
      game.frames(30);
      Assert.Equal(1, wheeled.wheelies.value);
    }
  }
}

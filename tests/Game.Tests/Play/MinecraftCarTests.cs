using Assets.Code;
using Assets.Code.Cars;
using Code.Blocks;
using Game.Tests.Blocks;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Play {
  public class MinecraftCarTests : MinecraftTest {
    // Job 30: the block-mining car drives on its wheels; with its roof in water, jump held floats it up
    [Fact]
    public void theMinecraftCarDrivesAndFloatsUpOutOfWaterWhileJumpIsHeld() {
      // The floaters are set on the car prefab before the game starts, one roof and one bottom.
      startLevel(setUp: () => {
        Host.Scene.minecraft(world);
        var c = world.carPhysics;
        set(c, "_topFloaters", new[] { (WaterFloatBoat) Host.Scene.prefab(typeof(WaterFloatBoat), "roof", c.body.transform) });
        set(c, "_bottomFloaters", new[] { (WaterFloatBoat) Host.Scene.prefab(typeof(WaterFloatBoat), "bottom", c.body.transform) });
      });
      game.press(playUI + "goZone");
      game.frames(2);
      // Holding go makes the motor speed negative, which is the forward drive.
      Assert.True(car.body.GetComponent<WheelJoint2D>().motor.motorSpeed < 0);
      // Go is released before the water part, so only jump acts on the car.
      Mouse.release();
      game.frames(2);

      var water = Object.FindObjectOfType<LiquidBlock>().GetComponent<Collider2D>();
      // The first floater found among the children is taken as the roof. Its velocity is then
      // zeroed, so any upward speed comes from floating.
      car.GetComponentInChildren<WaterFloatBoat>().SendMessage("OnTriggerEnter2D", water); // the roof
      car.body.velocity = Vector2.zero;
      game.press(playUI + "jumpButton");
      game.frames(10);
      Assert.True(car.body.velocity.y > 1, $"{car.body.velocity}");
    }

    // Job 30: on the ground, jump throws the block car up with the force of its jump upgrade's level
    [Fact]
    public void theMinecraftCarJumpsOffTheGround() {
      begin();
      var up = jump();
      Assert.True(up > 10, $"{up}");
    }
  }
}

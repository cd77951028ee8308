/*
 * Tests each play HUD against its vehicle. drive builds a car of the given type with the given HUD
 * type and runs an optional setup callback that adds the parts the trick needs. The test then
 * presses, holds or clicks the HUD's action control, advances frames, and checks the trick's
 * effect on the car, the HUD or the scene.
 */
using System;
using System.Linq;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Cars.Projectiles;
using Assets.Code.Firefighters;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Transformers;
using Assets.Code.UI;
using UnityEngine;
using Xunit;
using static Host.Scene;

namespace Game.Tests.Play {
  public class HudTests : PlayTest {
    // Job 27: each play HUD, picked by the world, drives its vehicle: its action button does the vehicle's trick
    [Theory]
    [InlineData("standard")]
    [InlineData("jump")]
    [InlineData("rc")]
    [InlineData("trains")]
    [InlineData("firefighter")]
    [InlineData("tanks")]
    [InlineData("skateboard")]
    [InlineData("seeking")]
    [InlineData("automatrons")]
    public void eachPlayHudDrivesItsVehicle(string kind) {
      // Each case builds its own car and HUD, so no state is shared between cases.
      switch (kind) {
        case "standard":
          drive(typeof(Car), typeof(StandardPlayUI));
          click(playUI + "_pauseButton");
          // Pausing sets the time scale to 0; resuming sets it back to 1.
          Assert.Equal((PlayUI.PauseState.PAUSED, 0f), (play.pauseState.value, Time.timeScale));
          click(playUI + "_prefab(Clone)/_resume", 20);
          Assert.Equal((PlayUI.PauseState.PLAYING, 1f), (play.pauseState.value, Time.timeScale));
          break;
        case "jump":
          // A jump force of 10 gives an upward speed above 5.
          drive(typeof(Car), typeof(JumpPlayUI), (_, ui) => set(ui, "jumpForce", 10f));
          click(playUI + "jump");
          Assert.True(car.body.velocity.y > 5, $"{car.body.velocity}");
          break;
        case "rc":
          drive(typeof(Car), typeof(RCPlayUI), (_, ui) => {
            set(get<CarSpeedParameters>(ui, "turboParameters"), "maxSpeed", 50f);
            set(ui, "turboDuration", 1f);
          });
          // Holding turbo raises the top speed to the turbo's 50.
          hold("turbo", 2);
          Assert.Equal(50, car.maxSpeed);
          // After 60 frames the 1 s turbo has ended and the top speed is back to 20.
          game.frames(60);
          Assert.Equal(20, car.maxSpeed);
          break;
        case "trains":
          drive(typeof(TrainCar), typeof(TrainsPlayUI));
          hold("goZone", 10);
          // Holding go gives the speedometer a target above 0.
          Assert.True(get<SpeedometerBinding>(play.playUIInit.backing, "speedometer").targetPercentage > 0);
          break;
        case "firefighter":
          drive(typeof(Car), typeof(FirefighterPlayUI), (c, _) => prefab(typeof(FirefighterCannon), "cannon", c.body.transform));
          game.press(playUI + "water");
          game.frames(2);
          // cannonEnabled is an auto-property, so its backing field is read by name.
          Assert.True(get<bool>(car.GetComponentInChildren<FirefighterCannon>(), "<cannonEnabled>k__BackingField"));
          break;
        case "tanks":
          drive(typeof(Car), typeof(TankPlayUI), (c, _) => prefab(typeof(CarProjectileBinding), "cannon", c.body.transform));
          click(playUI + "_tankPlayUiModule/_fireButton", 10);
          // One click on fire spawns exactly one projectile.
          Assert.Single(UnityEngine.Object.FindObjectsOfType<ProjectileMovement>());
          break;
        case "skateboard":
          drive(typeof(SkateboardCar), typeof(SkateboardPlayUI),
            (_, ui) => bodyAnimation<SkateboardAnimations>());
          // The skater must be on the ground before the jump button lifts it.
          onGround();
          game.frames(2);
          click(playUI + "jumpButton");
          Assert.True(car.body.velocity.y > 5, $"{car.body.velocity}");
          break;
        case "seeking":
          drive(typeof(Car), typeof(SeekingProjectilePlayUI), (c, _) => {
            prefab(typeof(SeekingProjectileModule), "seeking", c.body.transform);
            prefab(typeof(CarSeekingProjectileBinding), "missile", c.body.transform);
          });
          click(playUI + "seekingProjectileUiModule/_fireButton", 10);
          // One click spawns exactly one seeking projectile.
          Assert.Single(UnityEngine.Object.FindObjectsOfType<SeekingProjectileMovement>());
          break;
        case "automatrons":
          drive(typeof(Car), typeof(AutomatronsPlayUI), (c, _) => {
            var transforming = (TransformingModule) prefab(typeof(TransformingModule), "transforming", c.body.transform);
            // The transform animation is given an animation so that the transform can play.
            animated(transforming.transformationAnimation, "transform");
            prefab(typeof(CarSeekingProjectileBinding), "missile", c.body.transform);
          });
          // Clicking transform changes the car's body.
          click(playUI + "automatronPlayUiModule/_transformButton", 10);
          // Once transformed, the body's mass is 2.
          Assert.Equal(2f, car.body.mass);
          break;
      }
    }

  }
}

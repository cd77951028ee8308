/*
 * Drives a car with one component at a time and checks that it acts. For each kind, drive builds
 * the car and HUD and runs a setup callback that spawns and wires the component. The test then
 * presses or clicks HUD controls, advances frames, and checks the joint, particles or velocity.
 */
using System;
using System.Reflection;
using Assets.Code;
using Assets.Code.Cars.components;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Screens.PlayUI.Modules;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using Xunit;
using static Host.Scene;

namespace Game.Tests.Play {
  public class CarComponentTests : PlayTest {
    /// <summary>The car component, on the car's body, in the car's list of components.</summary>
    static T component<T>(BaseCar car) where T : CarComponent {
      // The spawned object is named after the type.
      var c = (T) prefab(typeof(T), typeof(T).Name, car.body.transform);
      set(car, "carComponents", new CarComponent[] { c });
      return c;
    }

    /// <summary>
    /// The go button's current state, read from the play UI's non-public reactive field.
    /// </summary>
    PlayUI.ButtonState go => get<IRxRef<PlayUI.ButtonState>>(play, "_goEnabled").value;

    // Job 31: the car's components act as it drives: the rider leans back while the HUD's tilt is held back (its
    // joint turns to the lean's angle), the boat engine pushes while in the water, the rocket boost flies the car on
    // with the controls off until it burns out
    [Theory]
    [InlineData("rider lean")]
    [InlineData("boat engine")]
    [InlineData("rocket boost")]
    public void theCarsComponentsActAsItDrives(string kind) {
      // Each case builds its own car in drive, so state does not carry from one case to the next.
      switch (kind) {
        case "rider lean":
          // The tilt module is given to the HUD as its optional tilt prefab before the lean is
          // wired.
          drive(typeof(Car), typeof(StandardPlayUI), (car, ui) => {
            some(ui, "tiltPrefab", prefab(typeof(DualButtonModule), "tilt", world.transform));
            var lean = component<BikerJointSettings>(car);
            var hip = (JointMotorTarget) prefab(typeof(JointMotorTarget), "hip", car.body.transform);
            // JointSetting is a non-public nested type. It is built through reflection as a
            // one-element array, and Activator is passed true so that a non-public constructor can
            // be used.
            var setting = typeof(BikerJointSettings).GetNestedType("JointSetting", BindingFlags.NonPublic)!;
            var joints = Array.CreateInstance(setting, 1);
            joints.SetValue(Activator.CreateInstance(setting, true), 0);
            set(joints.GetValue(0), "joint", hip);
            set(joints.GetValue(0), "targets", new[] { 0f, 20f, -30f }); // normal, forward, back
            set(lean, "joints", joints);
          });
          // The hip target was spawned under the body, so it is found among the car's children.
          var rider = car.GetComponentInChildren<JointMotorTarget>();
          Assert.True(game.press(playUI + "uIPosition/tilt(Clone)/leftButton"));
          game.frames(3);
          // Holding the left tilt button picks the third target, -30, the lean back.
          Assert.Equal(-30f, rider.targetAngle);
          // The joint's motor turns negative, toward the lean's angle.
          Assert.True(rider.joint.useMotor && rider.joint.motor.motorSpeed < 0);
          break;
        case "boat engine":
          // The component helper alone wires the boat engine; the HUD needs no change.
          drive(typeof(Car), typeof(StandardPlayUI), (car, _) => component<BoatEngineCarComponent>(car));
          var engine = car.GetComponentInChildren<BoatEngineCarComponent>();
          game.press(playUI + "goZone");
          game.frames(3);
          Assert.False(get<ParticleSystem>(engine, "motorParticles").emission.enabled);
          // Pressing go on dry ground leaves the particles off. The engine starts only once the
          // water collider enters its trigger.
          get<Trigger2DStay>(engine, "motorTrigger").SendMessage("OnTriggerEnter2D", collider("water"));
          game.frames(2);
          Assert.True(get<ParticleSystem>(engine, "motorParticles").emission.enabled);
          break;
        case "rocket boost":
          drive(typeof(Car), typeof(StandardPlayUI), (car, ui) => {
            // The rocket module fills the HUD's optional rocket slot, and the component fills the
            // car's optional slot.
            some(ui, "maybeRocketBoostModule", prefab(typeof(RocketBoostModule), "rocket", ui.transform));
            var rocket = (RocketBoostComponent) prefab(typeof(RocketBoostComponent), "rocket", car.transform);
            set(rocket, "car", car);
            set(rocket, "_rocketSpeed", 40f);
            set(rocket, "_rocketDuration", 1f);
            some(car, "_maybeRocketBoostComponent", rocket);
          });
          // After the click, the body moves at exactly the 40 set as the rocket's speed, and go is
          // disabled while the boost runs.
          click(playUI + "rocket/_button", 10);
          Assert.Equal((40f, PlayUI.ButtonState.Disabled), (car.body.velocity.magnitude, go));
          // 60 frames later go is enabled again, so the boost has ended.
          game.frames(60);
          Assert.Equal(PlayUI.ButtonState.Enabled, go);
          break;
      }
    }
  }
}

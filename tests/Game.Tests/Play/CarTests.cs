using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Cars.Projectiles;
using Assets.Code.CarVisuals;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Utils;
using Spine.Unity;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Play {
  public class CarTests : PlayTest {
    /// <summary>
    /// One frame per angle, so every quarter turn is seen.
    /// </summary>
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
      // A negative motor speed moves the car forward (+x).
      Assert.True(joint.useMotor && joint.motor.motorSpeed < 0 && car.body.velocity.x > 0, $"{joint.motor.motorSpeed} {car.body.velocity}");
      Mouse.release();
      game.frames(2);
      // Letting go stops the motors.
      Assert.Equal(0, joint.motor.motorSpeed);

      game.frames(5); // in the air
      // Turning through 90, 180, 270 is nose up, a backflip. The reverse order is a frontflip.
      turn(90, 180, 270, 0);
      turn(270, 180, 90, 0);
      Assert.Equal((1, 1), (wheeled.backflips.value, wheeled.frontflips.value));

      onGround();
      turn(90, 180, 270, 0); // not in the air: no flip
      Assert.Equal(1, wheeled.backflips.value);
      game.frames(60);
      // After 60 frames on the ground there is no wheelie yet; by 90 frames there is one.
      Assert.Equal(0, wheeled.wheelies.value);
      game.frames(30);
      Assert.Equal(1, wheeled.wheelies.value);
    }
  
    // Job 30: each special vehicle drives its own way: the boat's motor pushes in the water only, the dragon flies
    // on by itself, rises while go is held and shoots, the train's wagons wear its car's colours and a tap on go
    // drives the train and its wagons a while, the pony runs, the skateboard's skater is knocked down by an obstacle
    [Theory]
    [InlineData("boat")]
    [InlineData("dragon")]
    [InlineData("train")]
    [InlineData("pony")]
    [InlineData("skateboard")]
    public void eachSpecialVehicleDrivesItsWay(string kind) {
      switch (kind) {
        case "boat":
          drive(typeof(Car).Assembly.GetType("Assets.Code.BoatCar"), typeof(StandardPlayUI));
          var motor = get<Trigger2DStay>(car, "motorTrigger");
          game.press(playUI + "goZone");
          game.frames(2);
          var v0 = car.body.velocity.x;
          game.frames(2);
          var dry = car.body.velocity.x - v0;
          motor.SendMessage("OnTriggerEnter2D", collider("water"));
          game.frames(2);
          // The speed gained over the 2 frames in the water must be more than 1.5 times the speed
          // gained over the 2 dry frames.
          Assert.True(car.body.velocity.x - v0 - dry > 1.5f * dry, $"{dry} {car.body.velocity}");
          Assert.True(get<ParticleSystem>(car, "motorParticles").emission.enabled);
          break;
        case "dragon":
          drive(typeof(DragonCar), typeof(StandardPlayUI), (c, _) =>
            set(c, "projectiles", new[] { (CarProjectileBinding) Host.Scene.prefab(typeof(CarProjectileBinding), "fire", c.transform) }));
          game.frames(5);
          // The dragon flies on level without go.
          Assert.True(car.body.velocity.x >= 10 && car.body.velocity.y == 0, $"{car.body.velocity}");
          game.press(playUI + "goZone");
          game.frames(5);
          Assert.True(car.body.velocity.y >= 15, $"{car.body.velocity}");
          Assert.NotEmpty(Object.FindObjectsOfType<ProjectileMovement>());
          break;
        case "train":
          drive(typeof(TrainCar), typeof(TrainsPlayUI), (c, _) =>
            {
            set(c, "wagons", new[] { (Rigidbody2D) Host.Scene.prefab(typeof(Rigidbody2D), "wagon", c.transform) });
            set(c, "wagonForce", 100f);
            set(c, "wagonFullMaxSpeed", 10f);
            var parts = get<TrainWagonPartsBinding>(c, "trainWagonPartsBinding");
            set(parts, "frame", new[] { parts.gameObject.AddComponent<SpriteRenderer>() });
          });
          var frame = get<SpriteRenderer[]>(get<TrainWagonPartsBinding>(car, "trainWagonPartsBinding"), "frame")[0];
          Assert.Same(Object.FindObjectOfType<TrainColorsBinding>().frame, frame.sharedMaterial); // painted in the car's colours
          click(playUI + "goZone", 10);
          var wagon = get<Rigidbody2D[]>(car, "wagons")[0];
          Assert.True(car.body.GetComponent<WheelJoint2D>().motor.motorSpeed < 0 && wagon.velocity.x >= 10, $"{wagon.velocity}"); // pushed to the wagons' top speed
          // A tap drives only a while: 20 frames later the motor is off.
          game.frames(20);
          Assert.Equal(0, car.body.GetComponent<WheelJoint2D>().motor.motorSpeed);
          break;
        case "pony":
          startLevel("pony");
          var pony = get<SkeletonAnimation>(car, "ponyAnimation");
          Assert.Equal("jumpAnimation", pony.AnimationName); // not on the ground yet
          onGround();
          game.frames(2);
          Assert.Equal("idleAnimation", pony.AnimationName);
          hold("goZone", 5);
          Assert.Equal("runAnimation", pony.AnimationName);
          break;
        case "skateboard":
          drive(typeof(SkateboardCar), typeof(SkateboardPlayUI), (c, _) => {
            set(c, "obstacleLayers", (LayerMask) (1 << 9));
            bodyAnimation<SkateboardAnimations>();
          });
          onGround();
          game.press(playUI + "goZone");
          game.frames(5);
          Assert.True(car.body.velocity.x > 0);
          car.body.SendMessage("OnCollisionEnter2D", new Collision2D(collider("rock", layer: 9), null));
          game.frames(40); // it sways, then falls
          Assert.Equal(Vector2.zero, car.body.velocity);
          // Once fallen, the skater stays stopped.
          game.frames(5);
          Assert.Equal(Vector2.zero, car.body.velocity);
          break;
      }
    }
  
    // Job 32: the car's sprites ride on its body with its body part spawned in place; the drawn wheel follows the
    // physics wheel and turns with it (and stays at its place in the car while a level script locks the wheels); the
    // body part's animation follows the car's speed
    [Fact]
    public void theCarsPartsAreSpawnedOnItAndFollowItsWheelsAndSpeed() {
      startLevel(setUp: () => {
        var animation = bodyAnimation<CarAnimationWithAnimator>();
        animation.animatorSpeedType = CarSprites.AnimatorSpeedType.BodyVelocityX;
        // The animator speed is body x speed times 2: a speed of 5 gives 10 below.
        animation.animatorSpeedRatio = 2;
        Host.Scene.some(carSprites, "leftWheelOpt", Host.Scene.prefab(typeof(Transform), "wheel", carSprites.transform).gameObject);
      });
      var sprites = car.maybePlayerCar.get.sprites;
      Assert.Same(car.body.transform, sprites.transform.parent);
      Assert.NotNull(sprites.GetComponentInChildren<CarPartSprites>());

      var wheel = ((BaseCarWithWheels) car).leftWheel.transform;
      var drawn = sprites.leftWheelSprite.get.transform;
      // The drawn wheel's place in the car, to check against once the wheels are locked.
      var inCar = drawn.localPosition;
      wheel.position = new Vector3(3, 1);
      wheel.rotation = Quaternion.Euler(0, 0, 90);
      game.frames(1);
      near(new Vector3(3, 1), drawn.position);
      near(90, drawn.eulerAngles.z);
      // Locked wheels keep the drawn wheel at its place in the car, wherever the physics wheel
      // goes.
      new GameObject("level script").AddComponent<CarFunctions>().lockWheelPositions(true);
      wheel.position = new Vector3(9, 9);
      game.frames(1);
      near(inCar, drawn.localPosition);

      car.body.velocity = new Vector2(5, 0);
      game.frames(1);
      var animator = car.GetComponentInChildren<CarAnimationWithAnimator>().animator;
      Assert.Equal(10f, get<System.Collections.Generic.Dictionary<string, float>>(animator, "floats")["speed"]);
    }
  
    // Job 34: the car's engine sound loops the world's drive clip from the start; its pitch rises with the speed
    // while go is held and falls back when it is let go
    [Fact]
    public void theEngineSoundFollowsTheDrive() {
      startLevel();
      var engine = car.GetComponent<AudioSource>();
      Assert.True(engine.isPlaying && engine.loop);
      Assert.Same(game.loader.GetComponent<Main>().defaultCarDriveAudio.audioClip, engine.clip);
      // The pitch is 0.8 at rest and rises by 0.05 per unit of speed. A speed of 10 gives 1.3.
      near(0.8f, engine.pitch);
      game.press(playUI + "goZone");
      game.frames(2);
      car.body.velocity = new Vector2(10, 0);
      game.frames(1);
      near(0.8f + car.body.velocity.magnitude * 0.05f, engine.pitch);
      // Above 1.3, because go keeps pushing the car during that frame.
      Assert.True(engine.pitch > 1.3f);
      Mouse.release();
      game.frames(3);
      near(0.8f, engine.pitch);
    }
  }
}

/*
 * Drives a 2D physics car each physics step by setting motors on its wheel and hinge joints,
 * adding helper forces and easing the tilt input. init collects the motored joints from child
 * objects, picks a left wheel hinge, and subscribes to collision streams that write
 * framesSinceRBCollision, lastWheelLeftCollision and doMud. It must run before updatePhysicsInner,
 * which iterates the cached joint arrays. Each step may first drop the drive mode to Nothing above
 * max speed, then builds speed ratios from the smoothing options and applies them to the joint
 * motors, with getWheelForce choosing the torque. Finally it checks the flip-over loss, emits mud
 * and eases the tilt.
 */
using System;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code {
  [AdvancedInspector(true)]
  public class Car : BaseCarWithWheels {
    /// <summary>
    /// Base motor speed before scaling by calculatedBoost and the smoothing ratios; its sign is
    /// flipped for reverse, and wheel joints receive it negated.
    /// </summary>
    public float wheelSpeed = 1500;
    public float forceRight = 100;
    public Vector2 relativeForce = Vector2.zero;
    public float rotationForce;

    [SerializeField] bool smoothMaxSpeed;
    /// <summary>
    /// Width of the band below calculatedMaxSpeed in which motor speed fades linearly to zero; e.g.
    /// max 30 and window 5 give ratio 0.5 at speed 27.5.
    /// </summary>
    [Inspect("smoothMaxSpeedOn"), SerializeField] float smoothMaxSpeedWindow = 5;
    bool smoothMaxSpeedOn => smoothMaxSpeed;

    /// <summary>
    /// A flipped car is marked lost once both its last wheel contact and its last movement are
    /// older than this many seconds.
    /// </summary>
    [SerializeField] float cantMoveDelaySeconds = 4;
    [SerializeField] float movingVelocityThreshold = 3;
    /// <summary>
    /// Counts physics steps since any body part collided; only the subscription made in init for a
    /// real player resets it to zero.
    /// </summary>
    int framesSinceRBCollision;
    /// <summary>
    /// Fixed time of the left wheel's last collision, recorded only when
    /// lowerSpeedWhenFrontWheelNotTouching is set.
    /// </summary>
    float lastWheelLeftCollision;
    float lastMoveTime;

    // Mud particles
    bool doMud;
    /// <summary>
    /// Gates the older mud emission path together with isMotorcycleOn; doMud is set by terrain
    /// collisions and cleared after each step reads it.
    /// </summary>
    [SerializeField, Inspect("isMotorcycleOn")] bool useLegacyWheelParticles = true;
    ParticleSystem mudParticles;

    [SerializeField] bool smoothSpeedup;
    /// <summary>
    /// Below this forward velocity, motor speed is scaled from smoothSpeedupRatio up to 1; e.g.
    /// threshold 10, ratio 0.1 and forward velocity 5 give Lerp(0.1, 1, 0.5) = 0.55.
    /// </summary>
    [Inspect("smoothSpeedupOn"), SerializeField] float smoothSpeedupThreshold;
    [Inspect("smoothSpeedupOn"), SerializeField] float smoothSpeedupRatio = .1f;
    bool smoothSpeedupOn => smoothSpeedup;

    /// <summary>
    /// When set, a joint's motor is switched off while the joint already spins faster than its
    /// target in the driving direction, unless braking.
    /// </summary>
    [SerializeField] bool disableMotorOnHighSpeed;

    [SerializeField] bool lowerSpeedWhenFrontWheelNotTouching;
    /// <summary>
    /// The reduced ratio applies once the left wheel has gone longer than this delay without a
    /// collision and angular velocity exceeds the threshold.
    /// </summary>
    [Inspect("lowerSpeedOn"), SerializeField] float lowerSpeedDelay = .1f;
    [Inspect("lowerSpeedOn"), SerializeField] float lowerSpeedAngularVelocityThreshold = 20;
    [Inspect("lowerSpeedOn"), SerializeField] float lowerSpeedRatio = .5f;
    bool lowerSpeedOn => lowerSpeedWhenFrontWheelNotTouching;

    [SerializeField, Header("Stop when button is released")] bool brakeWhenReleased;
    bool brakeWhenReleasedOn => brakeWhenReleased;

    [SerializeField] bool loseWhenFlippedOver = true;

    WheelJoint2D[] wheelJoints;
    HingeJoint2D[] hingeJoints;
    SliderJoint2D[] sliders;
    HingeJoint2D leftWheelJoint;
    /// <summary>
    /// Torque applied with zero motor speed when input is released and brakeWhenReleased is on.
    /// </summary>
    [SerializeField, Inspect("brakeWhenReleasedOn")] protected float brakeWheelForce = 50;
    /// <summary>
    /// When it holds a value, it replaces the torque for both joint kinds and takes precedence over
    /// the brake branch.
    /// </summary>
    Option<float> wheelForceOverride = F.none<float>();

    [Serializable]
    struct TiltInertia {
      /** Determines how inertia slowly evolves towards final value. **/
      public enum Mode : byte {
        MoveTowards, Lerp
      }

      [FormerlySerializedAs("mode"), SerializeField] Mode _mode;
      public Mode mode => _mode;

      [FormerlySerializedAs("inertia"), SerializeField] float _inertia;

      /** Bigger inertia means slower transition **/
      public float inertia => _inertia;
    }

    [Serializable]
    class UnityOptionTiltInertia : UnityOption<TiltInertia> {}
    /// <summary>
    /// When empty, the raw tilt input is passed on each step with no easing.
    /// </summary>
    [SerializeField] UnityOptionTiltInertia tiltInertia;
    
    [Serializable]
    public class UnityOptionCarAccelerations : UnityOption<CarAccelerations> {
      public UnityOptionCarAccelerations() {}
      public UnityOptionCarAccelerations(Option<CarAccelerations> value) : base(value) {}
    }

    /// <summary>
    /// Torque ramp that runs from startingWheelForce at joint speed zero to cappedWheelForce at
    /// wheelSpeedThreshold.
    /// </summary>
    [Serializable]
    public struct CarAcceleration : IEquatable<CarAcceleration> {
      [FormerlySerializedAs("startingWheelForce")] [SerializeField] float _startingWheelForce;
      [FormerlySerializedAs("cappedWheelForce")] [SerializeField] float _cappedWheelForce;
      [FormerlySerializedAs("wheelSpeedThreshold")] [SerializeField] float _wheelSpeedThreshold;
      public float startingWheelForce => _startingWheelForce;
      public float cappedWheelForce => _cappedWheelForce;
      public float wheelSpeedThreshold => _wheelSpeedThreshold;

      public CarAcceleration(float _startingWheelForce, float _cappedWheelForce, float _wheelSpeedThreshold) {
        this._startingWheelForce = _startingWheelForce;
        this._cappedWheelForce = _cappedWheelForce;
        this._wheelSpeedThreshold = _wheelSpeedThreshold;
      }

      public override string ToString() =>
        $"CarAcceleration(_startingWheelForce: {_startingWheelForce}, _cappedWheelForce: {_cappedWheelForce}, _wheelSpeedThreshold: {_wheelSpeedThreshold})";

      /// <summary>
      /// Combines the three field hashes with the multiplier 397, and unchecked lets the products
      /// wrap instead of throwing on overflow.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hash = 0;
          hash = (hash * 397) ^ _startingWheelForce.GetHashCode();
          hash = (hash * 397) ^ _cappedWheelForce.GetHashCode();
          hash = (hash * 397) ^ _wheelSpeedThreshold.GetHashCode();
          return hash;
        }
      }

      public bool Equals(CarAcceleration other) =>
        _startingWheelForce.Equals(other._startingWheelForce) &&
        _cappedWheelForce.Equals(other._cappedWheelForce) &&
        _wheelSpeedThreshold.Equals(other._wheelSpeedThreshold);

      public override bool Equals(object obj) => obj is CarAcceleration && Equals((CarAcceleration) obj);

      public static bool operator ==(CarAcceleration left, CarAcceleration right) => left.Equals(right);
      public static bool operator !=(CarAcceleration left, CarAcceleration right) => !left.Equals(right);
    }
    
    [Serializable]
    public struct CarAccelerations : IEquatable<CarAccelerations> {
      [FormerlySerializedAs("forwards")] [SerializeField] CarAcceleration _forwards;
      public CarAcceleration forwards => _forwards;
      [FormerlySerializedAs("backwards")] [SerializeField] CarAcceleration _backwards;
      public CarAcceleration backwards => _backwards;

      public CarAccelerations(CarAcceleration _forwards, CarAcceleration _backwards) {
        this._forwards = _forwards;
        this._backwards = _backwards;
      }

      public override string ToString() =>
        $"CarAccelerations(_forwards: {_forwards}, _backwards: {_backwards})";

      public override int GetHashCode() {
        unchecked {
          var hash = 0;
          hash = (hash * 397) ^ _forwards.GetHashCode();
          hash = (hash * 397) ^ _backwards.GetHashCode();
          return hash;
        }
      }

      public bool Equals(CarAccelerations other) =>
        _forwards.Equals(other._forwards) && _backwards.Equals(other._backwards);

      public override bool Equals(object obj) => obj is CarAccelerations && Equals((CarAccelerations) obj);

      public static bool operator ==(CarAccelerations left, CarAccelerations right) => left.Equals(right);
      public static bool operator !=(CarAccelerations left, CarAccelerations right) => !left.Equals(right);
    }

    /// <summary>
    /// When set, getWheelForce ignores the passed force while accelerating and uses these ramps.
    /// </summary>
    [SerializeField] UnityOptionCarAccelerations accelerationSettings;

    /// <summary>
    /// Kept across steps, because both easing modes move it from its previous value toward the new
    /// tilt.
    /// </summary>
    [Inspect, ReadOnly] float currentTiltWithInertia;

    protected override void updatePhysicsInner(
      DriveMode driveMode, float tilt, bool wheelsInAir
    ) {
      var magnitude = body.velocity.magnitude;
      var forwardVelocity = calcForwardVelocity();
      var angularVelocity = body.angularVelocity;

      // Taken from the incoming mode before the speed cap below can turn it into Nothing, so a
      // capped car coasts rather than brakes.
      var doBrake = driveMode == DriveMode.Nothing && brakeWhenReleased;
      // need to save current drive mode instance for sound handling
      // the avoid drive mode changing because of nullify when max speed is reached
      driveModeForSounds = driveMode;

      // the goal is to avoid jerking forward when max speed is reached
      if (driveMode == DriveMode.AccelerateForward) {
        // The cap applies only while moving in the accelerating direction along x, so pressing
        // reverse while rolling forward fast still drives the motor.
        if (body.velocity.x > 0 && magnitude > calculatedMaxSpeed)
          driveMode = DriveMode.Nothing;
      } else if (driveMode == DriveMode.AccelerateBackward) {
        if (body.velocity.x < 0 && magnitude > calculatedMaxSpeed)
          driveMode = DriveMode.Nothing;
      }
      
      // Max-speed smoothing and speedup smoothing both write this ratio, and the smaller factor
      // wins through Math.Min.
      var smoothMaxSpeedRatio = 1f;
      // Stays 1 unless the left wheel has been off the ground long enough and the body is spinning
      // faster than the threshold.
      var lowerSpeedRatio = 1f;

      // override wheel speed when close to max speed
      if (driveMode != DriveMode.Nothing && smoothMaxSpeed) {
        var smoothThreshold = calculatedMaxSpeed - smoothMaxSpeedWindow;
        if (magnitude > smoothThreshold)
          smoothMaxSpeedRatio = Mathf.Lerp(1f, 0f, (magnitude - smoothThreshold) / smoothMaxSpeedWindow);
      }

      // override wheel speed when first started to move
      if (driveMode != DriveMode.Nothing && smoothSpeedup && forwardVelocity < smoothSpeedupThreshold)
        smoothMaxSpeedRatio = Math.Min(
          smoothMaxSpeedRatio,
          Mathf.Lerp(this.smoothSpeedupRatio, 1f, forwardVelocity / smoothSpeedupThreshold)
        );

      // override wheel speed when one of the wheels left terrain
      if (
        lowerSpeedWhenFrontWheelNotTouching &&
        Time.fixedTime - lastWheelLeftCollision > lowerSpeedDelay &&
        angularVelocity > lowerSpeedAngularVelocityThreshold
      )
        lowerSpeedRatio = Math.Min(lowerSpeedRatio, this.lowerSpeedRatio);

      var hasAccelerated = driveMode != DriveMode.Nothing;
      // E.g. wheelSpeed 1500, boost 1 and both ratios 0.5 give 375; backward makes it -375.
      var wheelJointSpeed = hasAccelerated ? wheelSpeed * calculatedBoost * smoothMaxSpeedRatio * lowerSpeedRatio : 0;
      if (driveMode == DriveMode.AccelerateBackward) wheelJointSpeed *= -1;

      // wheel joint2d have negative x acceleration
      var wheelJointForce = wheelForce;

      // hinge joint2d have positive x acceleration
      var hingeSpeed = wheelJointSpeed;
      // Hinge joints take the speed with its sign unchanged, while wheel joints below receive it
      // negated.
      var hingeForce = wheelForce;
      var hingeJointActive = hasAccelerated;

      // Brake handling
      if (wheelForceOverride.isSome) {
        wheelJointForce = hingeForce = wheelForceOverride.__unsafeGetValue;
      } else if (doBrake) {
        // Braking sets the target speed to zero, uses brakeWheelForce as torque and enables the
        // motors, so the joints hold the wheels still.
        wheelJointSpeed = hingeSpeed = 0;
        wheelJointForce = hingeForce = brakeWheelForce;
        hingeJointActive = true;
      }
      
      foreach (var wheelJoint in wheelJoints) {
        var motor = wheelJoint.motor;
        motor.motorSpeed = -wheelJointSpeed;
        // getWheelForce may replace the torque with a speed-dependent ramp when
        // accelerationSettings is set.
        motor.maxMotorTorque = getWheelForce(wheelJointForce, wheelJoint.jointSpeed, driveMode);
        wheelJoint.motor = motor;

        // Wheel joints spin with the opposite sign; e.g. target 375 with joint speed -500 gives 1
        // * -500 < -375, so the motor turns off.
        var useMotor = hingeJointActive;
        // Until startedDriving, motors stay on even with no input, to reduce slipping when first
        // touching terrain.
        if (!startedDriving) {
          // To avoid too much slipping at start when hitting terrain, enable motor on start even if player's not
          // accelerating
          useMotor = true;
          motor.motorSpeed = 0;
        }
        else {
          // disable for better rotation control on high speeds
          if (!doBrake && disableMotorOnHighSpeed && Mathf.Sign(wheelJointSpeed) * wheelJoint.jointSpeed < -Mathf.Abs(wheelJointSpeed))
            useMotor = false;
        }

        wheelJoint.useMotor = useMotor;
      }

      foreach (var hingeJoint in hingeJoints) {
        var motor = hingeJoint.motor;
        motor.motorSpeed = hingeSpeed;
        motor.maxMotorTorque = getWheelForce(hingeForce, hingeJoint.jointSpeed, driveMode);
        hingeJoint.motor = motor;

        // For hinges the sign is direct; e.g. target 375 with joint speed 500 gives 500 > 375, so
        // the motor turns off.
        var useMotor = hingeJointActive;
        if (!startedDriving) {
          // To avoid too much slipping at start when hitting terrain, enable motor on start even if player's not
          // accelerating
          useMotor = true;
          motor.motorSpeed = 0;
        }
        else {
          // disable for better rotation control on high speeds
          if (!doBrake && disableMotorOnHighSpeed && Mathf.Sign(hingeSpeed) * hingeJoint.jointSpeed > Mathf.Abs(hingeSpeed))
            useMotor = false;
        }

        hingeJoint.useMotor = useMotor;
      }

      // Each slider's motor settings are written, but the motor stays disabled, so the sliders
      // move freely.
      foreach (var sliderJoint in sliders) {
        var motor = sliderJoint.motor;
        motor.maxMotorTorque = 100;
        motor.motorSpeed = sliderJoint.jointTranslation * 100;
        sliderJoint.motor = motor;
        sliderJoint.useMotor = false;
      }

      // increase accelerate a little bit
      // NOTE: it should be replaced by real forces or by better physics settings
      if (hasAccelerated) {
        // Helper forces apply only while accelerating and not flipped; forceRight uses the smooth
        // ratio but not lowerSpeedRatio.
        if (!flippedOver) {
          body.AddForce(new Vector2(
            forceRight * smoothMaxSpeedRatio * (driveMode == DriveMode.AccelerateBackward ? -1 : 1), 0
          ));
          if (relativeForce != Vector2.zero)
            body.AddRelativeForce(relativeForce);
          // Torque is added only when rotationForce is nonzero and its sign differs from the
          // angular velocity's; a zero angular velocity has sign 0, so a still body also gets it.
          if (
            !Mathf.Approximately(rotationForce, 0f) && // has rotation
            Math.Sign(rotationForce) != Math.Sign(angularVelocity) // isn't the same sign as current angular velocity
          )
            body.AddTorque(rotationForce);
        }
      }

      framesSinceRBCollision++;
      // The car counts as moving when it is fast enough or when no body part has collided for more
      // than 10 steps, as when airborne.
      if (body.velocity.magnitude >= movingVelocityThreshold || framesSinceRBCollision > 10) {
        lastMoveTime = Time.fixedTime;
      }

      // Losing needs both the last wheel contact and the last movement to be older than
      // cantMoveDelaySeconds.
      if (
        loseWhenFlippedOver && flippedOver && 
        Time.time - Math.Max(lastWheelCollision, lastMoveTime) > cantMoveDelaySeconds
      )
        lost = true;

      // If car is on the right terrain, spawn mud.
      if (isMotorcycleOn && mudParticles && useLegacyWheelParticles) {
        var emitter = mudParticles.emission;
        emitter.enabled = doMud;
        // Emission rate follows the left wheel's spin; e.g. a joint speed of 500 gives 100 per
        // second.
        emitter.rateOverTime = new ParticleSystem.MinMaxCurve(
          Mathf.Abs(leftWheelJoint.jointSpeed) / 5
        );
        // Cleared so that mud keeps flowing only while terrain collisions keep being reported.
        doMud = false;
      }

      ////////// Tilt //////////////
      if (tiltInertia.isSome) {
        var ti = tiltInertia.__unsafeGetValue;
        switch (ti.mode) {
          case TiltInertia.Mode.MoveTowards:
            // MoveTowards steps by a fixed 1/inertia per physics step (inertia 10 gives 0.1),
            // while Lerp closes that fraction of the remaining gap.
            currentTiltWithInertia = Mathf.MoveTowards(currentTiltWithInertia, tilt, 1 / ti.inertia);
            break;
          case TiltInertia.Mode.Lerp:
            currentTiltWithInertia = Mathf.Lerp(currentTiltWithInertia, tilt, 1 / ti.inertia);
            break;
        }
      }
      else {
        currentTiltWithInertia = tilt;
      }
      handleTilt(currentTiltWithInertia, tiltStrength, maxTiltSpeed, body, true, true);
    }

    /// Ideally all cars should be refactored to use one acceleration movement method.
    float getWheelForce(float newForce, float jointSpeed, DriveMode driveMode) {
      // Backward joint speed is negated so the ramp reads forward progress; e.g. start 100, capped
      // 20, threshold 1000 and speed 500 give 60. Lerp clamps, so any speed past the threshold
      // stays at 20.
      if (accelerationSettings.isSome && driveMode != DriveMode.Nothing) {
        var accels = accelerationSettings.__unsafeGetValue;
        var accel = driveMode == DriveMode.AccelerateForward ? accels.forwards : accels.backwards;
        var absSpeed = driveMode == DriveMode.AccelerateBackward ? -jointSpeed : jointSpeed;
        
        return Mathf.Lerp(
          accel.startingWheelForce, accel.cappedWheelForce, absSpeed / accel.wheelSpeedThreshold
        );
      }
      // With no settings, or with no input (braking and coasting), the caller's force is used
      // unchanged.
      return newForce;
    }
    
    /// <summary>
    /// Projects the velocity onto the body's right axis, so the value is positive when moving
    /// nose-first and negative when rolling backward.
    /// </summary>
    protected float calcForwardVelocity() => 
      Vector3.Dot(
        body.transform.right.normalized, body.velocity
      );

    public override void resetState() {
      base.resetState();
      // Restarting the movement clock keeps a fresh car from being marked lost at once by the
      // flip-over check.
      lastMoveTime = Time.time;
    }

    public override Option<ICarUsingLevelNumber> asCarUsingLevelNumber => Option<ICarUsingLevelNumber>.None;

    /// <summary>
    /// Only joints whose useMotor is already on are collected, and hinges also need "wheel" in
    /// their name with case kept. The left wheel match ignores case, and the last match wins. A
    /// left wheel hinge must exist when lower-speed or mud options are on, since they subscribe on
    /// it. All of this runs before base.init.
    /// </summary>
    public override void init(bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData) {
      wheelJoints = gameObject.GetComponentsInChildren<WheelJoint2D>()
        .Where(c => c.useMotor)
        .ToArray();
      hingeJoints = gameObject.GetComponentsInChildren<HingeJoint2D>()
        .Where(c => c.useMotor && c.gameObject.name.Contains("wheel"))
        .ToArray();
      foreach (var hingeJoint in hingeJoints) {
        if (hingeJoint.gameObject.name.ToLower().Contains("left")) {
          leftWheelJoint = hingeJoint;
        }
      }
      sliders = gameObject.GetComponentsInChildren<SliderJoint2D>()
        .Where(c => c.useMotor)
        .ToArray();

      if (lowerSpeedWhenFrontWheelNotTouching)
        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>()
          .collisionEnterStay.subscribe(gameObject, c => lastWheelLeftCollision = Time.fixedTime);

      // Handling mud spawning
      if (isMotorcycleOn && useLegacyWheelParticles) {
        mudParticles = gameObject.getComponentInChildren<ParticleSystem>(true);
        if (mudParticles) mudParticles.Play();
        
        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>()
          .collisionEnterStay.subscribe(gameObject, c => {
            // Only collisions with objects on the Terrain layer turn mud on.
            if (c.gameObject.layer == (int) unity_setting_handles.Layers.Terrain)
              doMud = true;
          });
      }

      if (realPlayer) {
        var bodyParts = gameObject.GetComponentsInChildren<Rigidbody2D>();
        // Merges the collision streams of every rigidbody into one, so a hit on any body part
        // resets the counter.
        var collisionObs = bodyParts.map(b => b.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay)
          .joinAll();
        collisionObs.subscribe(gameObject, c => framesSinceRBCollision = 0);
      }

      base.init(realPlayer, startingHealth, carInitData);
    }
  }
}

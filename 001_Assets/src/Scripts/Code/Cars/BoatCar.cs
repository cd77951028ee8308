/*
 * Drives a boat-style car each physics update. It caps speed, pushes the hull from a motor point
 * while that point's trigger is active, and adds a horizontal push when the hull is upright and
 * not spinning. It also tweens the hull back upright after it has stayed flipped without moving
 * for a set delay. init seeds the recovery timer before the base setup.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using AdvancedInspector;
using UnityEngine;
using com.beltelor.TLPLib.Extensions;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Functional;

// ReSharper disable once CheckNamespace
namespace Assets.Code {
  [AdvancedInspector(true)]
	class BoatCar : BaseCar {

    #region Inspector exposed fields

	  [SerializeField] Trigger2DStay motorTrigger = null;

    [SerializeField] float forceRight = 100f;

    [SerializeField] float motorForce = 100f;

    [SerializeField] bool smoothMaxSpeed = false;

    [SerializeField] float smoothMaxSpeedWindow = 5f;

    [SerializeField] float rotationThreshold = 80f;

    [SerializeField] float cantMoveDelaySeconds = 4f;

    [SerializeField] float movingVelocityThreshold = 5f;

    [SerializeField] ParticleSystem motorParticles = null;

    [SerializeField] Transform particlesParent = null;

    #endregion

    public override Option<ICarUsingLevelNumber> asCarUsingLevelNumber { get; } = Option<ICarUsingLevelNumber>.None;

    float lastMoveTime;
	  float lastOK;

    protected override void updatePhysicsInner(DriveMode driveMode, float tilt) {
      // -----------
      // DRIVING CODE
      // -----------

      var velocity = body.velocity.magnitude;
      // Moving right above calculatedMaxSpeed turns driving off for this update, which disables
      // both forces below.
      if (body.velocity.x > 0 && velocity > calculatedMaxSpeed) driveMode = DriveMode.Nothing;

      float smoothMaxSpeedCoef = 1f;
      bool accelerate = driveMode != DriveMode.Nothing;

      if (accelerate && smoothMaxSpeed) {
        var smoothSpeedStart = calculatedMaxSpeed - smoothMaxSpeedWindow;
        if (velocity > smoothSpeedStart) {
          // Force fades linearly over the last smoothMaxSpeedWindow units below the cap: with max
          // 20, window 5 and speed 18, t is (18-15)/5 = 0.6 and the coefficient is 0.4. Lerp
          // clamps, so at or above the cap the coefficient is 0.
          smoothMaxSpeedCoef = Mathf.Lerp(1f, 0f, (velocity - smoothSpeedStart) / smoothMaxSpeedWindow);
        }
      }

      // Set the multiplication factor for when we accelerate backwards
      smoothMaxSpeedCoef *= driveMode == DriveMode.AccelerateBackward ? -1 : 1;

			// -----------
			// FORCE APPLICATION
			// -----------

			var rot = body.transform.eulerAngles.z;
			if (rot >= 90 && rot <= 270) {
				flippedOver = true;
			} else {
				flippedOver = false;
			}
      var emission =  motorParticles.emission;

			if (accelerate && motorTrigger.triggerActive && !flippedOver) {
        Vector2 dir = motorTrigger.transform.TransformDirection(Vector3.right);
        dir.Normalize();
				// Pushes along the trigger's local right axis at the trigger's position, so the
				// hull's angle sets the thrust direction.
				body.AddForceAtPosition(dir * (motorForce * smoothMaxSpeedCoef), (Vector2) motorTrigger.transform.position);
        emission.enabled = true;
      } else {
        emission.enabled = false;
      }

      // Resets the particle parent's world z rotation every update, so the emitter keeps a fixed
      // orientation while the hull tilts.
      var eulerAngles = particlesParent.eulerAngles;
      eulerAngles.z = 0;
      particlesParent.eulerAngles = eulerAngles;

			var rotating = Mathf.Abs(body.angularVelocity) > rotationThreshold; //checks if rotating fast

			if (accelerate && !flippedOver && !rotating) {
				body.AddForce(new Vector2(forceRight * smoothMaxSpeedCoef, 0));
      }

	    if (body.velocity.magnitude >= movingVelocityThreshold) {
	      lastMoveTime = Time.time;
	    }

			if (!flippedOver) {
	      lastOK = Time.time;
			} else {
				// Recovery waits until cantMoveDelaySeconds have passed since the later of being
				// upright or moving; resetting lastOK stops a new tween from starting every
				// update. The tween starts from the rotation modulo 360, so it doesn't unwind
				// stored full turns.
				if (Time.time - Mathf.Max(lastOK, lastMoveTime) > cantMoveDelaySeconds) {
				  lastOK = Time.time;
				  DOTween.To(() => body.rotation % 360, (f) => body.MoveRotation(f), 0f, 1f);
				}
			}

      BaseCar.handleTilt(tilt, tiltStrength, maxTiltSpeed, body, true, true);
		}

	  public override void init(
		bool realPlayer,
	    Option<WorldBinding.PlayerHp> startingHealth,
	    Option<CarInitData> carInitData
	  ) {
	    // Set before the base init so the flip-recovery delay counts from spawn rather than from
	    // time zero.
	    lastOK = Time.time;
	    base.init(realPlayer, startingHealth, carInitData);
	  }
	}
}

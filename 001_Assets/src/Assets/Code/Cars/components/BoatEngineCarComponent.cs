/*
 * Drives a boat-style car by pushing at a motor point while that point's trigger reports contact.
 * fixedUpdate runs the physics, turns the motor particles on only when force was applied, and
 * holds the particle parent's world z rotation at zero. runBoatPhysics cancels drive above max
 * speed, tapers it in an optional window below max speed and skips it when the car is upside down.
 * runBoatMotor then applies the force along the trigger's local right axis.
 */
using Assets.Code.Utils;
using AdvancedInspector;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.components {
    [AdvancedInspector.AdvancedInspector(true)]
    public class BoatEngineCarComponent : CarComponent {
        [UnityEngine.SerializeField] float motorForce = 100;
        [UnityEngine.SerializeField, NotNull] Trigger2DStay motorTrigger;
        [UnityEngine.SerializeField] UnityOptionFloat smoothMaxSpeedWindow;
        [UnityEngine.SerializeField, NotNull] ParticleSystem motorParticles;
        [UnityEngine.SerializeField, NotNull] Transform particlesParent;

        public override void fixedUpdate(Rigidbody2D body, float calculatedMaxSpeed, BaseCar.DriveMode driveMode, float tilt) {
            var motorRunning = runBoatPhysics(
                body, calculatedMaxSpeed, driveMode, smoothMaxSpeedWindow, motorTrigger, motorForce
            );

            var motorEmission = motorParticles.emission;
            motorEmission.enabled = motorRunning;

            var particleEuler = particlesParent.eulerAngles;
            particleEuler.z = 0;
            particlesParent.eulerAngles = particleEuler;
        }

        static bool runBoatPhysics(
            Rigidbody2D body, 
            float calculatedMaxSpeed,
            BaseCar.DriveMode driveMode, 
            Option<float> smoothMaxSpeedWindowOpt, 
            [NotNull] Trigger2DStay motorTrigger,
            float motorForce
        ) {
            var velocity = body.velocity.magnitude;
            // Moving right faster than the max speed cancels the drive input for this step;
            // leftward speed is not capped here.
            if (body.velocity.x > 0 && velocity > calculatedMaxSpeed) driveMode = BaseCar.DriveMode.Nothing;
            var accRatio = 1f;
            var hasAccelerate = driveMode != BaseCar.DriveMode.Nothing;
            // With a window, acceleration fades linearly from full to zero over the last stretch
            // before max speed: max 10, window 2 and speed 9 give a ratio of 0.5.
            if (hasAccelerate && smoothMaxSpeedWindowOpt.valueOut(out var smoothWindow)) {
                var windowStartS = calculatedMaxSpeed - smoothWindow;
                if (velocity > windowStartS) {
                    accRatio = Mathf.Lerp(1, 0, (velocity - windowStartS) / smoothWindow);
                }
            }

            // Backward drive reverses the force along the same axis.
            accRatio *= driveMode == BaseCar.DriveMode.AccelerateBackward ? -1 : 1;

            var bodyRotation = body.transform.eulerAngles.z;
            // A z rotation from 90 to 270 degrees counts as flipped, and the motor then stays off.
            var isCarFlipped = (bodyRotation >= 90 && bodyRotation <= 270);
            var motorRunning = 
                hasAccelerate 
                && !isCarFlipped 
                && runBoatMotor(
                    body, motorTrigger, motorForce, accRatio
                );
            return motorRunning;
        }

        static bool runBoatMotor(Rigidbody2D body, Trigger2DStay motorTrigger, float motorForce, float accRatio) {
            if (motorTrigger.triggerActive) {
                var dir = (Vector2) motorTrigger.transform.TransformDirection(Vector3.right);
                dir.Normalize();
                // Force applied at the trigger's position rather than the centre of mass also
                // turns the body.
                body.AddForceAtPosition(dir * (motorForce * accRatio), motorTrigger.transform.position);
                return true;
            }
            return false;
        }
    }
}

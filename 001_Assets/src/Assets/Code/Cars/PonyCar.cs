/*
 * Drives a car drawn as a Spine-animated pony. Each physics update picks the jump, run or idle
 * animation from wheel contact and forward speed. It then applies torque to push the body back
 * into an allowed tilt range, and finally hands control to the base car with backward driving
 * suppressed. On init, the saved pony skin is loaded and applied to the skeleton before base
 * initialisation runs. Car audio is disabled.
 */
using AdvancedInspector;
using Assets.Code.Pony;
using Assets.Code.Screens;
using Spine.Unity;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code
{
    [AdvancedInspector.AdvancedInspector(true)]
    class PonyCar : Car
    {
        [SerializeField]
        float velocityAnimationScale = 1;

        [SerializeField]
        float idleanimationMaxSpeed = 1;

        [SerializeField]
        float minRotation = -45;

        [SerializeField]
        float maxrotation = 45;

        [SerializeField]
        float rotateBackForce = 50;

        [SerializeField]
        [Header("Pony stuff")]
        SkeletonAnimation ponyAnimation;

        [global::Spine.Unity.SpineAnimation(dataField: "ponyAnimation")]
        public string runAnimation;

        [global::Spine.Unity.SpineAnimation(dataField: "ponyAnimation")]
        public string idleAnimation;

        [global::Spine.Unity.SpineAnimation(dataField: "ponyAnimation")]
        public string jumpAnimation;

        public override bool disableCarAudio => true;

        protected override void updatePhysicsInner(BaseCar.DriveMode driveMode, float tilt, bool wheelsInAir)
        {
            var forwardForce = calcForwardVelocity();
            if (wheelsInAir)
            {
                ponyAnimation.timeScale = 1;
                ponyAnimation.AnimationName = jumpAnimation;
            }
            else
            {
                // Running is chosen when the speed magnitude exceeds idleanimationMaxSpeed, or
                // whenever forward acceleration is held, even from a standstill.
                if (Mathf.Abs(forwardForce) > idleanimationMaxSpeed || driveMode == BaseCar.DriveMode.AccelerateForward)
                {
                    // Playback speed follows forward velocity: a velocity of 4 with a scale of 0.5
                    // plays the run animation at 2x.
                    ponyAnimation.timeScale = forwardForce * velocityAnimationScale;
                    ponyAnimation.AnimationName = runAnimation;
                }
                else
                {
                    ponyAnimation.timeScale = 1;
                    ponyAnimation.AnimationName = idleAnimation;
                }
            }

            var z = body.transform.localEulerAngles.z;
            // Local Euler angles come in the range 0..360, so values above 180 are mapped to a
            // signed tilt; for example, 350 becomes -10.
            if (z > 180) z -= 360;

            // With the defaults, a tilt of 60 gets a torque of -50 and a tilt of -60 gets +50,
            // each pushing back toward the -45..45 range.
            if (z < minRotation || z > maxrotation)
            {
                var rotate = -rotateBackForce;
                if (z < minRotation)
                    rotate = -rotate;

                body.AddTorque(rotate);
            }

            // Any mode other than AccelerateForward reaches the base car with both the forward and
            // backward flags false.
            base.updatePhysicsInner(BaseCar.driveMode(forwards: driveMode == BaseCar.DriveMode.AccelerateForward, backwards: false), tilt, wheelsInAir);
        }

        public override void init(bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<BaseCar.CarInitData> carInitData)
        {
            // Skin preferences are read and applied before base.init, so the skeleton is already
            // dressed when base initialisation runs.
            var skin = PonyCustomizeScreen.ponySkin;
            skin.readPrefs();
            skin.apply(ponyAnimation);

            base.init(realPlayer, startingHealth, carInitData);
        }
    }
}

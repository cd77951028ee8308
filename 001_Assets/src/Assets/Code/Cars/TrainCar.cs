/*
 * Drives a train made of a locomotive body plus separately simulated wagon rigidbodies, and
 * attaches objects to either part. Awake must run before any physics update so the stock brake
 * force is cached and can be restored after braking. init then records whether a human drives,
 * paints the wagon parts and enables the level's wagon skin. Each physics update turns a human's
 * raw input into a decaying burst or a sustained hold and passes the result to the base car. It
 * then pushes every wagon forward up to a speed cap chosen by the hold state.
 */
using System;
using System.Linq;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
    public class TrainCar : Car, IMB_Awake, ICarUsingLevelNumber {
        private const string TRAIN_GROUP = "Train";
        [AdvancedInspector.Group(TRAIN_GROUP)]
        [SerializeField] private Rigidbody2D[] wagons;
        [AdvancedInspector.Group(TRAIN_GROUP)]
        [SerializeField] private float wagonForce;
        [AdvancedInspector.Group(TRAIN_GROUP)]
        [SerializeField] private float wagonFullMaxSpeed;
        [AdvancedInspector.Group(TRAIN_GROUP)]
        [SerializeField] private float wagonMaxSpeedWhileHolding;
        [AdvancedInspector.Group(TRAIN_GROUP)]
        [SerializeField] private float trainBrakeForce;
        [AdvancedInspector.Group(TRAIN_GROUP)]
        [SerializeField] private ParticleSystem smokeParticles;
        [AdvancedInspector.Group(TRAIN_GROUP)]
        [SerializeField] private ParticleSystem brakeParticles;
        [AdvancedInspector.Group(TRAIN_GROUP)]
        [SerializeField] private TrainWagonPartsBinding trainWagonPartsBinding;
        [AdvancedInspector.Group(TRAIN_GROUP)]
        [SerializeField] private WagonSkins[] wagonSkins;

        /// <summary>
        /// Number of physics updates a fresh forward press keeps driving, and number of held
        /// updates before the hold counts as sustained.
        /// </summary>
        private const int maxHoldingCount = 25;
        private int forwardHoldCount;
        /// <summary>
        /// Updates left in the burst started by a fresh forward press; it counts down by one at the
        /// end of each human update.
        /// </summary>
        private int drivingPower;
        private float baseBrakeWheelForce;
        private bool humanPlayer;
        private bool isHolding;

        public override Option<ICarUsingLevelNumber> asCarUsingLevelNumber { get => F.some<ICarUsingLevelNumber>(this); }

        public void Awake() {
            baseBrakeWheelForce = brakeWheelForce;
        }
        public void init(
            bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData, 
            Assets.Code.Models.LevelNumber levelNumber
        ) {
            humanPlayer = realPlayer;
            base.init(realPlayer, startingHealth, carInitData);

            foreach (var trainWagonsBinding in trainWagonPartsBinding.opt())
            foreach (var playerCar in maybePlayerCar) {
                trainWagonsBinding.paintTrainWagonParts(playerCar.sprites);
            }

            if (wagonSkins.Any()) {
                // Skins are indexed by the level number value, and a level beyond the array falls
                // back to the first entry.
                var trainSkin = wagonSkins.get(levelNumber.value).getOrElse(wagonSkins[0]);
                foreach (var skin in trainSkin.skins)
                    if (skin) skin.SetActive(true);
            }
        }

        /// <summary>
        /// Holds the previous update's raw input, not the mapped mode, so a fresh press is detected
        /// by comparing against it.
        /// </summary>
        private DriveMode lastUserDriveMode = DriveMode.Nothing;

        protected override void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) {
            var actualDriveMode = driveMode;
            if (humanPlayer) {
                if (actualDriveMode == DriveMode.AccelerateForward) {
                    // A fresh press starts a burst of 25 updates, and each further held update
                    // raises forwardHoldCount by one. With the press on update 1, the counter
                    // reaches 25 on update 26 and isHolding turns on at update 27.
                    if (lastUserDriveMode != DriveMode.AccelerateForward) {
                        drivingPower = maxHoldingCount;
                    } else {
                        if (forwardHoldCount < maxHoldingCount) {
                            forwardHoldCount++;
                        }
                        else {
                            isHolding = true;
                        }
                    }
                } else {
                    forwardHoldCount = 0;
                    isHolding = false;
                }

                if (actualDriveMode == DriveMode.Nothing) {
                    // Brake smoke shows only while coasting faster than 1 unit on the ground after
                    // the press burst has run out.
                    if (body.velocity.magnitude > 1f && !wheelsInAir && drivingPower < 1) {
                        brakeParticles.Play();
                    }
                    else {
                        brakeParticles.Stop();
                    }
                }
                else {
                    brakeParticles.Stop();
                }

                if (actualDriveMode == DriveMode.AccelerateBackward) {
                    forwardHoldCount = 0;
                    // Backward input never reaches the base car as reverse. It only swaps in the
                    // train's brake force, which the else branch restores from the value cached in
                    // Awake.
                    brakeWheelForce = trainBrakeForce;
                }
                else {
                    brakeWheelForce = baseBrakeWheelForce;
                }

                // For a human, the car only drives forward while a burst is left or the hold is
                // sustained; any other input becomes Nothing.
                actualDriveMode = drivingPower > 0 || isHolding ? DriveMode.AccelerateForward : DriveMode.Nothing;
            }
            base.updatePhysicsInner(actualDriveMode, tilt, wheelsInAir);
            // Cleared after the base update on every call, so whatever the base set there does not
            // carry over for the train.
            lost = false;

            float maxSpeed = isHolding ? wagonMaxSpeedWhileHolding : wagonFullMaxSpeed;
            foreach (var wagon in wagons) {
                var velocity = wagon.velocity;
                var force = Vector2.right * wagonForce;
                // Velocity measured along the wagon's own right axis, which is also the direction
                // the relative force pushes. Sideways motion therefore does not count toward the
                // cap.
                var dot = Vector2.Dot(velocity, wagon.GetRelativeVector(Vector2.right));
                Debug.DrawRay(wagon.position, wagon.transform.TransformDirection(force), Color.magenta);
                if (dot < maxSpeed && actualDriveMode == DriveMode.AccelerateForward) {
                    wagon.AddRelativeForce(force);
                }
            }

            if (humanPlayer) {
                if (drivingPower > 0) drivingPower--;
                lastUserDriveMode = driveMode;
            }

            if (actualDriveMode == DriveMode.AccelerateForward) smokeParticles.Play();
            else smokeParticles.Stop();
        }

        /// <summary>
        /// Place 0 is the locomotive body and place n is wagon n-1. A place with no matching wagon
        /// only logs an error and leaves the object where it is.
        /// </summary>
        public void placeToTrain(GameObject objectToPlace, Vector3 offset, float offsetTime, int trainPlace) {
            if (trainPlace == 0) {
                setObjectsParentWithTween(objectToPlace, body.transform, offset, offsetTime);
            }
            else {
                var wagonBody = wagons.get(trainPlace - 1);
                if (wagonBody.isSome) {
                    setObjectsParentWithTween(objectToPlace, wagonBody.get.transform, offset, offsetTime);
                }
                else {
                    Log.d.error($"Train doesn't have {trainPlace} wagons");
                }
            }
        }

        static void setObjectsParentWithTween(GameObject gameObject, Transform parent, Vector3 offset, float offsetTime) {
            // Keeping the world position before tweening makes the object slide from where it was
            // to the offset, in the new parent's local space, over offsetTime seconds.
            gameObject.transform.SetParent(parent, true);
            gameObject.transform.DOLocalMove(offset, offsetTime);
        }

        [Serializable]
        class WagonSkins {
            [NotNull] public GameObject[] skins; 
        }
    }
}

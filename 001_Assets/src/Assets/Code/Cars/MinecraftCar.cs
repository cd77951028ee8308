/*
 * Extends the base car with a toggled jump that depends on ground-contact timing and water
 * buoyancy, and with on-screen arrows that point to collectables and then to the level's finish
 * portal. init builds the water flags from the floater arrays, creates one arrow per collectable
 * and a hidden finish arrow, and records the time of upward-facing collisions before calling the
 * base init. The physics step applies buoyancy and water jumps while jump is held, then defers to
 * the base car. Subscriptions made here are registered with tracker, which is disposed in
 * OnDestroy.
 */
using System.Linq;
using Code.Blocks;
using Assets.Code.Utils;
using JetBrains.Annotations;
using UnityEngine;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using com.beltelor.TLPLib.validations;
namespace Assets.Code.Cars {
    public class MinecraftCar : Car, IMB_OnDestroy {
        /// <summary>
        /// Flipped by each toggleJump call rather than set from the input directly, so two calls
        /// make one press and release.
        /// </summary>
        private readonly IRxRef<bool> jumpHeld = new RxRef<bool>(false);
        private readonly DisposableTracker tracker = new DisposableTracker();
        
        [SerializeField] float startedTrackingTargetDistance = 500;
        [SerializeField] float targetTrackedDistance = 25;
        [SerializeField] float insideTargetDistance = 10;
        [SerializeField] float arrowDistanceFromCar = 10;
        [NotNull, SerializeField] DirectionPointerBinding.DirectionPointerBindingPrefab directionPointer;

        [SerializeField, NotNull, NonEmpty] WaterFloatBoat[] _topFloaters, _bottomFloaters;
        IRxVal<bool> topInWater, bottomInWater;
        [SerializeField] float _buoyancyForce = 35, _jumpForceInWaterMultiplier = 0.75f, _keepUpwardsForce = 600;
        [NotNull, SerializeField] SoundInfo jumpSound;
        /// <summary>
        /// Set while the roof is under water, so the water jump fires only once the car has
        /// surfaced far enough that just the bottom is wet.
        /// </summary>
        bool roofWasSubmergedInWater;

        [SerializeField] float timeBetweenJumps = 1;
        
        /// <summary>
        /// lastCollisionTime is written by the collision subscription in init and read by
        /// toggleJump.
        /// </summary>
        float nextJumpAvailableAt, lastCollisionTime;
        
        [SerializeField]
        [Tooltip("Time to allow jumping after not touching the ground anymore.")]
        float additionalJumpTime = 0.3f;

        public float jumpForce = 0;

        public void OnDestroy() => tracker.Dispose();

        struct TargetingArrow {
            public readonly DirectionPointerBinding arrowBinding;
            public readonly ItemsToCollect.CollectableGameObject collectableGameObject;

            public TargetingArrow(IDisposableTracker tracker, DirectionPointerBinding arrowBinding,
                ItemsToCollect.CollectableGameObject collectableGameObject) {
                this.arrowBinding = arrowBinding;
                this.collectableGameObject = collectableGameObject;
                // Hides the arrow once the collectable's collected future completes; the
                // subscription is registered with the car's tracker.
                tracker.track(collectableGameObject.collected.onCompleteCancellable(_ => arrowBinding.gameObject.SetActive(false)));
            }
        }

        public void init(bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData, MinecraftLevel minecraftLevel) {
            // These must be set before the physics step reads them; each one combines its
            // floaters' inWater values into a single value that starts as false.
            topInWater = _topFloaters.map(a => a.inWater).joinAll().toRxVal(false);
            bottomInWater = _bottomFloaters.map(a => a.inWater).joinAll().toRxVal(false);

            foreach (var finish in minecraftLevel.finish.value) {
                var finishGO = finish.portal;
                // The portal stays hidden until the items are collected.
                finishGO.SetActive(false);
                var regularPointers = minecraftLevel.itemsToCollect.value
                    .map(itemsToCollect => itemsToCollect.collectables.strict
                        .Select(cgo => {
                            // Arrows are parented to the car body so they travel with it.
                            var pointer = Instantiate(directionPointer.prefab, body.transform);
                            foreach (var go in cgo.goOpt) positionPointer(pointer, go);
                            return new TargetingArrow(tracker, pointer, cgo);
                        }))
                    .asEnum()
                    .flatten()
                    .ToList();
                var finishPointer = Instantiate(directionPointer.prefab, body.transform).tap(a => a.gameObject.SetActive(false));
                
                // With no items to collect, the future is already complete, so the portal and
                // finish arrow show at once.
                var allCollected = minecraftLevel.itemsToCollect.value.fold(() => Future<Unit[]>.successful(new [] { F.unit }), itc => itc.allItemsCollected.strict);
                tracker.track(allCollected.onCompleteCancellable(_ => {
                    finishGO.SetActive(true);
                    finishPointer.gameObject.SetActive(true);
                }));
                
                // Each frame, arrows point at the remaining collectables until all are collected,
                // after which only the finish arrow is moved.
                ASync.EveryFrame(gameObject, () => {
                    if (allCollected.isCompleted) {
                        positionPointer(finishPointer, finishGO);
                    } else {
                        foreach (var target in regularPointers)
                            if (target.collectableGameObject.goOpt.isSome)
                                positionPointer(target.arrowBinding, target.collectableGameObject.goOpt.__unsafeGetValue);
                    }
                    return true;
                });
            }

            collisionEnterStays.subscribe(tracker, collision => {
                // Only contacts whose normal points mostly up, with y above 0.5, count as ground,
                // so walls and ceilings do not refresh the jump window.
                if (collision.contacts.Any(contactPoint => contactPoint.normal.y > 0.5)) {
                    lastCollisionTime = Time.time;
                }
            });
            
            base.init(realPlayer, startingHealth, carInitData);
        }

        void setAlpha(DirectionPointerBinding pointer, float distance) {
            // Beyond targetTrackedDistance, alpha is mapped over the far band from
            // startedTrackingTargetDistance to targetTrackedDistance; closer than that, it uses
            // the near band from insideTargetDistance to targetTrackedDistance. For example, 100
            // units uses the far band and 15 units the near band.
            var alpha = distance > targetTrackedDistance 
                ? distance.remap01(new FRange(startedTrackingTargetDistance, targetTrackedDistance)) 
                : distance.remap01(new FRange(insideTargetDistance, targetTrackedDistance));
            pointer.setAlpha(alpha);
        }
        
        void positionPointer(DirectionPointerBinding pointer, GameObject target) {

            var diff = body.transform.position - target.transform.position;
            // Places the arrow arrowDistanceFromCar along the line to the target: with a distance
            // of 10 and a target 40 away, t is 0.25; Vector2.Lerp clamps t to 1, so a target
            // nearer than 10 puts the arrow on the target.
            Vector3 position = Vector2.Lerp(body.transform.position, target.transform.position, arrowDistanceFromCar / diff.magnitude);
            position.z = pointer.transform.position.z;
            pointer.transform.position = position;

            // diff runs from the target to the car, and the arrow's z rotation is set to that
            // vector's angle.
            float rotation = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
            pointer.transform.eulerAngles = pointer.transform.eulerAngles.withZ(rotation);
            
            setAlpha(pointer, diff.magnitude);
        }

        protected override void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) {
            // While jump is held, a submerged roof gets buoyancy on each step; once only the
            // bottom is in water after that, velocity is zeroed and a reduced jump force is
            // applied.
            if (jumpHeld.value) {
                if (topInWater.value) {
                    body.AddForce(Vector2.up * _buoyancyForce);
                    roofWasSubmergedInWater = true;
                } else if (bottomInWater.value && roofWasSubmergedInWater) {
                    body.velocity = Vector2.zero;
                    body.AddForce(Vector2.up * jumpForce * _jumpForceInWaterMultiplier);
                    roofWasSubmergedInWater = false;
                }
            }
            
            base.updatePhysicsInner(driveMode, tilt, wheelsInAir);
        }

        public void toggleJump() {
            jumpHeld.value = !jumpHeld.value;

            // Releasing only updates the state; the rest runs on press.
            if (!jumpHeld.value) return;
            keepUpwards();
            
            // A jump needs the cooldown to have passed and ground contact within
            // additionalJumpTime: with 0.3, touching ground at 5.0 allows a press at 5.2 but not
            // at 5.4.
            if (Time.time > nextJumpAvailableAt
                && lastCollisionTime >= Time.time - additionalJumpTime) {
                nextJumpAvailableAt = Time.time + timeBetweenJumps;
                // Jumping from shallow water uses the reduced multiplier, and velocity is zeroed
                // so the force does not have to cancel existing motion.
                var force = jumpForce * (bottomInWater.value ? _jumpForceInWaterMultiplier : 1);
                body.velocity = Vector2.zero;
                body.AddForce(Vector2.up * force);
                jumpSound.play();
            }
        }
        
        void keepUpwards() {
            // When the car is upside down, torque is applied with the sign of the up vector's x to
            // roll it back toward upright.
            if (body.transform.up.y < 0.0f) {
                float hitVal = Mathf.Sign(body.transform.up.x) * _keepUpwardsForce;
                body.AddTorque(hitVal);
            }
        }
    }
}

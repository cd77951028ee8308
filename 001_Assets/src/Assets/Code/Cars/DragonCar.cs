/*
 * Drives a flying car whose projectile tier and shields grow through upgrade calls and shrink
 * through downgrade calls, and which shoots automatically on a cooldown. Start sizes the tier and
 * shield limits from the serialized arrays, and init, which takes the level number, restores or
 * resets saved progress in player prefs. Each physics step ramps vertical and forward speed, sets
 * the body's velocity, and fires the current tier's projectile when the cooldown runs out, sooner
 * at higher forward speed. The projectile index is read in the physics step and changed by
 * upgradeDragon, downgradeDragon and init.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using AdvancedInspector;
using Assets.Code.Cars.Projectiles;
using Assets.Code.Models;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Cars {
    public class DragonCar : BaseCar, IMB_Start, ICarUsingLevelNumber {
        [SerializeField] float verticalSpeedMin = 15f;
        [SerializeField] float verticalSpeedMax = 50f;
        [SerializeField] float verticalSpeedChangeRate = 10f;
        [SerializeField] float forwardSpeedMin = 10f;
        [SerializeField] float forwardSpeedMax = 25f;
        [SerializeField] float forwardSpeedChangeRate = 5;
        /// <summary>
        /// Lower bound on the delay between shots; the speed-scaled cooldown never goes below it.
        /// </summary>
        [SerializeField, Range(0f, 1f)] float fireCooldownBySpeedCap = 0.25f;
        
        /// <summary>
        /// Muzzle point found on the player car's sprites; when present, it replaces each binding's
        /// own shot position for spawning projectiles and for placing the muzzle particles.
        /// </summary>
        Option<Transform> carSpritesShootPosition = Option<Transform>.None;

        [SerializeField, NotNull] CarProjectileBinding[] projectiles;
        [SerializeField, NotNull] Shield[] shields;
        
        /// <summary>
        /// When false, horizontal velocity is zero and forward speed is held at forwardSpeedMin.
        /// </summary>
        bool isAutoMoving = true;
        
        /// <summary>
        /// Kept in player prefs so the tier and health can carry from one level to the next.
        /// </summary>
        PrefVal<uint> prevPlayedLevelNumber;
        PrefVal<uint> currentProjectileIndex;
        uint currentAmmountOfShields = 0;
        uint maxProjectileIndex;
        uint maxAmmountOfShields;
        float currentCooldown;

        float currentVerticalSpeed;
        float currentForwardSpeed;

        [SerializeField, NotNull, CreateDerived]
        CodeEvent[] evtAfterFullUpgrade = CodeEvent.empty;
        PrefVal<uint> currentHealth;

        public override Option<ICarUsingLevelNumber> asCarUsingLevelNumber => F.some((ICarUsingLevelNumber) this);

        public void setMovingActive(bool active) => isAutoMoving = active;
        
        public void Start() {
            // Highest valid index into projectiles, e.g. 4 bindings give 3.
            maxProjectileIndex = (uint) (projectiles.Length - 1);
            maxAmmountOfShields = (uint) shields.Length;
            currentVerticalSpeed = verticalSpeedMin;
            currentForwardSpeed = forwardSpeedMin;
            carSpritesShootPosition = maybePlayerCar.flatMap(a => a.sprites.GetComponentOption<DragonShootPositionBinding>()).map(a => a.shootPosition);
        }
        
        public void init(bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData, LevelNumber levelNumber) {
            base.init(realPlayer, startingHealth, carInitData);
            prevPlayedLevelNumber = PrefVal.player.uinteger("prevPlayedLevelNumber", 0);
            currentProjectileIndex = PrefVal.player.uinteger("currentProjectileIndex", 0);
            // The default for saved health is the starting hp, or 1 when none is given.
            currentHealth = PrefVal.player.uinteger("currentHealth", startingHealth.fold(() => 1U, hp => (uint) hp.hp));
            bool initialHealthSet = false;
            // Progress carries over only when this level directly follows the last one played,
            // e.g. previous 4 and now 5; replaying or skipping drops back to the first projectile
            // tier.
            if (levelNumber.value == prevPlayedLevelNumber.value + 1) {
                initialHealthSet = true;
                foreach (var health in healthOpt)
                    health.currentHealth.value = currentHealth.value;
            } else {
                currentProjectileIndex.value = 0;
            }
            prevPlayedLevelNumber.value = (uint) levelNumber.value;
            foreach (var health in healthOpt) {
                // Keeps the saved health in step with the live health; while initialHealthSet is
                // true the callback does not write, so the value restored just above is not
                // written back, and the flag is cleared once subscribing is done.
                health.currentHealth.subscribe(gameObject, (uint u) => {
                    if (!initialHealthSet) currentHealth.value = u;
                });
            } initialHealthSet = false;
        }

        void upgradeShield() {
            if (currentAmmountOfShields < maxAmmountOfShields) currentAmmountOfShields++;
        }
        
        void downgradeShield() {
            // Callers check the count first; downgradeDragon calls this only when more than one
            // shield is active.
            currentAmmountOfShields--;
            setActiveShields();
        }
        void setActiveShields() {
            var currentShieldsAmount = currentAmmountOfShields;
            for (int i = 0; i < maxAmmountOfShields; i++) {
                // Activates the first currentShieldsAmount shields in array order, e.g. an amount
                // of 2 out of 3 turns on indices 0 and 1.
                shields[i].shield.SetActive(i + 1 <= currentShieldsAmount);
            }
        }

        [UsedImplicitly] public void upgradeDragon() {
            // Raises the tier until it reaches maxProjectileIndex; upgrading at the top tier
            // raises evtAfterFullUpgrade instead.
            if (currentProjectileIndex.value < maxProjectileIndex) {
                var prog = currentProjectileIndex;
                prog.value++;
            } else evtAfterFullUpgrade.invoke();
            foreach (Shield shield in shields) {
                // A shield is added when the tier reaches its enableFromBulletLevel minus one,
                // e.g. level 3 unlocks at index 2; upgradeShield stops at the array length.
                if (currentProjectileIndex.value == shield.enableFromBulletLevel - 1) upgradeShield();
            }
            setActiveShields();
        }

        [Serializable] private struct Shield {
            [NotNull]
            public GameObject shield;
            public uint enableFromBulletLevel;
        }

        [UsedImplicitly] public void downgradeDragon() {
            // Shields are removed before tiers, but the last shield is kept; once one or none
            // remains, the tier drops instead and forward speed resets to its minimum.
            if (currentAmmountOfShields > 1) downgradeShield();
            else if (currentProjectileIndex.value != 0) {
                var prog = currentProjectileIndex;
                prog.value--;
                currentForwardSpeed = forwardSpeedMin;
            }
        }

        [UsedImplicitly] public void reduceForwardSpeed() => currentForwardSpeed = forwardSpeedMin;
        
        protected override void updatePhysicsInner(DriveMode driveMode, float tilt) {
            // Vertical speed restarts from its minimum whenever the drive mode changes, and
            // otherwise grows by verticalSpeedChangeRate per second up to verticalSpeedMax.
            if (driveMode != lastDriveMode) {
                currentVerticalSpeed = verticalSpeedMin;
            }
            else {
                currentVerticalSpeed = Mathf.Clamp(currentVerticalSpeed + verticalSpeedChangeRate * Time.deltaTime,verticalSpeedMin, verticalSpeedMax);
            }
            
            float vertical = 0;
            if (driveMode == DriveMode.AccelerateForward) vertical = currentVerticalSpeed;
            if (driveMode == DriveMode.AccelerateBackward) vertical = -currentVerticalSpeed;
            
            // Forward speed ramps the same way while auto moving, e.g. from 10 at 5 per second it
            // reaches 25 after 3 seconds.
            currentForwardSpeed = isAutoMoving
                ? Mathf.Clamp(currentForwardSpeed + forwardSpeedChangeRate * Time.deltaTime,forwardSpeedMin, forwardSpeedMax)
                : forwardSpeedMin;

            body.velocity = new Vector2(isAutoMoving ? currentForwardSpeed : 0, vertical);
            
            // currentCooldown starts at 0, so the first shot fires on the step after the first
            // decrement.
            if (currentCooldown < 0) {
                var projectile = projectiles[currentProjectileIndex.value];
                shootProjectile(projectile, this);
                // With the default range 10 to 25: at speed 10 the modifier is 1 - 10/15 = 0.33,
                // so a 1 second cooldown becomes 0.33; at speed 14 it is 0.07 and the cap of 0.25
                // applies; above 15 the modifier is negative and the cap applies.
                float speedModifier = 1f - currentForwardSpeed / (forwardSpeedMax - forwardSpeedMin);
                currentCooldown = projectile.fireCooldown * speedModifier > fireCooldownBySpeedCap ? projectile.fireCooldown * speedModifier : fireCooldownBySpeedCap;
            }

            currentCooldown -= Time.deltaTime;
        }

        void shootProjectile(CarProjectileBinding binding, BaseCar car) {
            
            if (binding.particlesPrefab) binding.particlesPrefab.Play();
            
            var forceDirection = binding.shotPosition.right;
            
            // Recoil: an impulse pushes the car opposite to the firing direction, which is the
            // shot position's right axis.
            car.body.AddForce(-forceDirection * binding.pushBackForce, ForceMode2D.Impulse);
            var shotPos = (carSpritesShootPosition.isSome ? carSpritesShootPosition.get : binding.shotPosition).position;

            foreach (var trans in carSpritesShootPosition) {
                if (binding.particlesPrefab) binding.particlesPrefab.transform.position = trans.position;
            }
            
            var projectile =
                Instantiate(binding.projectilePrefab, shotPos, Quaternion.identity);
            // Optionally copies the car's velocity before the firing impulse is added, so the shot
            // moves relative to the car.
            if (binding.inheritCarVelocity) {
                projectile.body.velocity = car.body.velocity;
            }
            projectile.body.AddForce(forceDirection * binding.fireForce, ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Placed on the player car's sprites to mark the muzzle point that Start looks up.
    /// </summary>
    class DragonShootPositionBinding : MonoBehaviour {
        [NotNull] public Transform shootPosition;
    }
}

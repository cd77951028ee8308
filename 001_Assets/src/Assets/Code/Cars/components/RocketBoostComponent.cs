/*
 * Runs a timed rocket boost on a car as a coroutine. rocketRoutine switches colliders, particles,
 * sound and an appearance tween into rocket mode. For the set duration it hooks a per-step action
 * into this component's FixedUpdate. That action steers the car toward the terrain ahead and sets
 * every rigidbody in the car to a fixed speed along that heading. When time runs out the action is
 * unhooked and each change is reversed; the cooldown is only exposed here, not enforced.
 */
using System;
using System.Collections;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Tween.fun_tween.serialization.manager;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using HelpType = AdvancedInspector.HelpType;

namespace Assets.Code.Cars.components {
    public class RocketBoostComponent : MonoBehaviour, IMB_FixedUpdate {
        [SerializeField, NotNull] BaseCar car;
        [SerializeField, NotNull] Assets.modules.module_sounds.ContinuousSoundPlayer _rocketSound;
        [SerializeField] float _rocketDuration;
        [SerializeField, NotNull]
        [AdvancedInspector.Help(HelpType.Information, "These will be turned off when in rocket mode.")]
        Collider2D[] _regularModeColliders = com.beltelor.TLPLib.Functional.F.emptyArray<Collider2D>();
        [SerializeField, NotNull]
        [AdvancedInspector.Help(HelpType.Information, "These will be turned on when in rocket mode.")]
        Collider2D[] _rocketModeColliders = com.beltelor.TLPLib.Functional.F.emptyArray<Collider2D>();
        [SerializeField, NotNull] ParticleSystem[] _rocketParticles = com.beltelor.TLPLib.Functional.F.emptyArray<ParticleSystem>();
        [SerializeField] float _rocketSpeed;
        [SerializeField] float _rocketCooldown;
        [SerializeField, NotNull] FunTweenManager _rocketAppearanceAnimation;

        /// <summary>
        /// One shared yield instruction, reused for every wait.
        /// </summary>
        static readonly WaitForFixedUpdate waitFixed = new WaitForFixedUpdate();

        public float rocketCooldown => _rocketCooldown;

        /// <summary>
        /// Only rocketRoutine adds to this hook, so outside a boost FixedUpdate does nothing.
        /// </summary>
        event Action onFixedUpdate;
        public void FixedUpdate() {
            onFixedUpdate?.Invoke();
        }

        public IEnumerator rocketRoutine() {
            var carBodys = car.GetComponentsInChildren<Rigidbody2D>();
            _rocketSound.playWithTarget(car.gameObject);
            foreach (var collider in _regularModeColliders) collider.enabled = false;
            foreach (var collider in _rocketModeColliders) collider.enabled = true;
            foreach (var particle in _rocketParticles) particle.setEmissionEnabled(true);

            _rocketAppearanceAnimation.manager.play();

            // Waits one physics step before starting the timer and locking rotation.
            yield return waitFixed;
            var endTime = Time.time + _rocketDuration;
            car.body.freezeRotation = true;

            // Kept across steps so the heading eases toward the target instead of jumping.
            float currentRocketDirection = 0f;

            Action onfr = () => {
                var targetRotation = 0f;
                var carPosition = car.body.position;
                // Triggers are left out of the raycast, and the global setting is restored right
                // after so other queries are unaffected.
                var originalQueriesHitTriggers = Physics2D.queriesHitTriggers;
                Physics2D.queriesHitTriggers = false;
                // Looks 10 units to the right for terrain; with no hit the target heading stays at
                // 0, which is horizontal.
                var hit = Physics2D.Raycast(carPosition, Vector2.right, 10f, unity_setting_handles.Layers.Terrain.mask);
                Physics2D.queriesHitTriggers = originalQueriesHitTriggers;
                if (hit.collider) {
                    Debug.DrawLine(carPosition, hit.point);
                    var rayDirection = hit.normal;
                    // Rotates the surface normal a quarter turn into a tangent: a normal of (0,1)
                    // gives (1,0), which is 0 degrees, and a wall normal of (-1,0) gives (0,1),
                    // which is 90 degrees, straight up.
                    rayDirection = rayDirection.y < 0
                        ? new Vector2(-rayDirection.y, rayDirection.x)
                        : new Vector2(rayDirection.y, -rayDirection.x);
                    var angle = Mathf.Atan2(rayDirection.y, rayDirection.x);
                    targetRotation = angle * Mathf.Rad2Deg;
                }

                // Moves the heading 10 × fixedDeltaTime of the way to the target each step; with a
                // 0.02 second step that is a fifth of the remaining angle.
                currentRocketDirection = Mathf.LerpAngle(
                    currentRocketDirection, targetRotation, Time.fixedDeltaTime * 10f
                );
                car.body.rotation = currentRocketDirection;

                // Every rigidbody in the car gets the same velocity, so joined parts travel
                // together at _rocketSpeed along the heading.
                foreach (var carBody in carBodys) {
                    carBody.velocity = new Vector2(
                        Mathf.Cos(currentRocketDirection * Mathf.Deg2Rad), 
                        Mathf.Sin(currentRocketDirection * Mathf.Deg2Rad)
                    ) *  _rocketSpeed;
                }
            };
            onFixedUpdate += onfr;
            while (Time.time < endTime) yield return waitFixed;
            onFixedUpdate -= onfr;

            // Undoes the rocket-mode changes group by group once the duration has passed.
            car.body.freezeRotation = false;

            foreach (var collider in _regularModeColliders) collider.enabled = true;
            foreach (var collider in _rocketModeColliders) collider.enabled = false;
            foreach (var particle in _rocketParticles) particle.setEmissionEnabled(false);

            _rocketSound.fadeOut();

            _rocketAppearanceAnimation.manager.play(false);
        }
    }

    /// <summary>
    /// Serializable optional reference to a RocketBoostComponent, for use in inspector fields.
    /// </summary>
    [Serializable]
    public class RocketBoostComponentOption : UnityOption<RocketBoostComponent> { }
}

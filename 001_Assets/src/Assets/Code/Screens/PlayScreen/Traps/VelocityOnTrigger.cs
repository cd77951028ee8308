/*
 * Sets the velocity of any rigidbody entering this trigger to a fixed vector, at most once per
 * cooldown, optionally only for Body-layer objects. When the entering object is on the Body or
 * Wheel layer, it also calls gotForce on the level held by PlayScreen.instance, or logs a warning
 * when there is none.
 */
using Assets.Code.Screens;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using unity_setting_handles;
using UnityEngine;

namespace Assets.modules.code_events_fkr.Triggers {
    internal class VelocityOnTrigger : MonoBehaviour {
        public bool onlyCarBody = true;
        public Vector2 velocity = new Vector2(0, 10);
        public float cooldown = 1f;

        /// <summary>
        /// Starting at float.MinValue makes the first contact always pass the cooldown check.
        /// </summary>
        private float lastTrigger = float.MinValue;

        internal void OnTriggerEnter2D(Collider2D collision) {
            if (!enabled) return;
            // The cooldown is shared by all colliders, so a second object entering within cooldown
            // seconds of the first gets no velocity.
            if (Time.time - lastTrigger < cooldown) return;
            var isBody = collision.gameObject.layer == (int) Layers.Body;
            // With onlyCarBody off, objects on any layer get the velocity, but only Body and Wheel
            // report the force.
            if (!onlyCarBody || isBody) {
                // if player entered or wheel entered
                if (isBody || collision.gameObject.layer == (int) Layers.Wheel) {
                    foreach (var levelInit in PlayScreen.instance) levelInit.gotForce();
                    if (PlayScreen.instance.isNone) 
                        Log.d.warn($"{nameof(VelocityOnTrigger)}#{nameof(OnTriggerEnter2D)}({collision}): play screen is empty!");
                }
                lastTrigger = Time.time;
                collision.attachedRigidbody.velocity = velocity;
            }
        }
    }
}

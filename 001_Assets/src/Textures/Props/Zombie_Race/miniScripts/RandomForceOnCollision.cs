/*
 * On a collision with a layer in layerMask, applies a random impulse and torque to this object's
 * Rigidbody2D. The impulse can also include the other body's velocity, scaled per axis.
 */
using UnityEngine;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Textures.Props.Zombie_Race.miniScripts {
    class RandomForceOnCollision : MonoBehaviour, IMB_Awake, IMB_OnCollisionEnter2D {
        public LayerMask layerMask = 0;
        public Vector2 movementFrom;
        public Vector2 movementTo;
        public bool inheritVelocity = false;
        public float velocityMultiplierX = 1;
        public float velocityMultiplierY = 1;
        public float torqueFrom = 0;
        public float torqueTo = 0;

        private Rigidbody2D rBody;

        public void Awake() {
            rBody = gameObject.GetComponent<Rigidbody2D>();
        }

        public void OnCollisionEnter2D(Collision2D collision) {
            var layer = collision.gameObject.layer;
            if ((1 << layer & layerMask) == 0) return;
            // Without a Rigidbody2D on this object, the collision does nothing.
            if (!rBody) return;

            // Each axis is drawn on its own; from (0, 2) to (1, 4) gives x in [0, 1] and y in [2,
            // 4].
            var force = new Vector2(
                Random.Range(movementFrom.x, movementTo.x),
                Random.Range(movementFrom.y, movementTo.y)
            );

            // The other body's velocity is added only if it has a rigidbody. For example, velocity
            // (3, -1) with multipliers 0.5 and 1 adds (1.5, -1).
            if (inheritVelocity)
                if (collision.rigidbody)
                    force += new Vector2(
                        collision.rigidbody.velocity.x * velocityMultiplierX,
                        collision.rigidbody.velocity.y * velocityMultiplierY
                    );

            var torque = Random.Range(torqueFrom, torqueTo);

            rBody.AddForce(force, ForceMode2D.Impulse);
            // With the default range of 0 to 0, no torque is applied.
            if (torque != 0)
                rBody.AddTorque(torque, ForceMode2D.Impulse);
        }
    }
}

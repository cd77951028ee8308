/*
 * Emits mud particles from a wheel while its joint body touches colliders on the chosen layers.
 * Collision callbacks set a flag. Each FixedUpdate enables or disables emission from that flag,
 * sets the rate from the joint speed, then clears the flag for the next step.
 */
using Assets.Code.Utils;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code
{
    class WheelParticlesLegacy : MonoBehaviour
    {
        public HingeJoint2D wheelJoint;
        public ParticleSystem mudParticles;
        public LayerMask layerMask;
        public float emmisionRate = 1;

        ParticleSystem.EmissionModule emission;

        bool doMud = false;

        public void Start()
        {
            wheelJoint.gameObject.EnsureComponent<Collision2DObs>()
            .collisionEnterStay.subscribe(gameObject, onCollision);
            // The emission module is cached once; assigning its properties later changes the
            // particle system itself.
            emission = mudParticles.emission;
        }

        void onCollision(Collision2D col)
        {
            // Layer 8, for example, tests bit 256 of the mask; colliders on layers outside the
            // mask leave the flag unchanged.
            if (((1 << col.gameObject.layer) & layerMask) == 0)
            {
                return;
            }
            doMud = true;
        }

        public void FixedUpdate()
        {
            emission.enabled = doMud;
            // A joint speed of -200 with emmisionRate 1 gives 200 particles per second, so spin
            // direction does not matter.
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Abs(wheelJoint.jointSpeed) * emmisionRate);
            doMud = false;
        }
    }
}

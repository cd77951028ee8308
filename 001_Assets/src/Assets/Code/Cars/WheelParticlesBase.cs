/*
 * Emits wheel particles while a wheel touches matching ground. Start gets the particle system from
 * the subclass and subscribes to collision enter and stay events on the wheel joint's object.
 * onCollision stores the first contact and raises a flag. FixedUpdate turns emission on only when
 * that flag was raised since the last step, scales rate and speed by the wheel's joint speed,
 * places the emitter at the contact and clears the flag. If the subclass returns None, the
 * component logs an error and disables itself.
 */
using Assets.Code.Utils;
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
    abstract class WheelParticlesBase : MonoBehaviour,
        IMB_Start, IMB_FixedUpdate {
        [NotNull] [SerializeField] private HingeJoint2D wheelJoint;
        public LayerMask layerMask;
        public bool _withTag;
        bool withTag => _withTag;
        [SerializeField]
        [TextField(TextFieldType.Tag)][Inspect("withTag")]
        string tagMask;

        public Vector3 rotationForward;
        public Vector3 rotationBack;
        public Vector3 posForward;
        public Vector3 posBack;
        public float emmisionRate = 1;
        public float speedRate = 1;
        [NotNull] [SerializeField] Transform particlesParent;
        WheelParticles particles;
        ParticleSystem.EmissionModule emission;
        bool emitParticles;
        ContactPoint2D contact;

        /// <summary>
        /// Supplies the particle system and the inner transform that gets the direction offsets; it
        /// is called once, in Start.
        /// </summary>
        protected abstract Option<WheelParticles> getWheelParticlesOpt();

        public void Start() {
            var wheelParticlesOpt = getWheelParticlesOpt();
            if (wheelParticlesOpt.isSome) {
                particles = wheelParticlesOpt.get;
                wheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay
                    .subscribe(gameObject, onCollision);
                emission = particles.system.emission;
            }
            else {
                Log.d.error($"{nameof(wheelParticlesOpt)} is None on {name}!", this);
                enabled = false;
            }
        }

        void onCollision(Collision2D col) {
            // Shifting builds the layer's bit, so layer 8 tests bit 256 of layerMask; when withTag
            // is on, the tag must also equal tagMask.
            if ((1 << col.gameObject.layer & layerMask) == 0
                || (withTag && !col.gameObject.CompareTag(tagMask))) return;
            contact = col.contacts[0];
            emitParticles = true;
        }

        public void FixedUpdate() {
            // Emission follows the flag set by collisions since the previous step; with no contact
            // it is switched off and nothing else is updated.
            emission.enabled = emitParticles;
            if (!emitParticles) return;
            var jointSpeed = wheelJoint.jointSpeed;
            // Rate and start speed grow with absolute joint speed, so a wheel at -200 with
            // emmisionRate 1 emits at a rate of 200.
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Abs(jointSpeed) * emmisionRate);
            var main = particles.system.main;
            main.startSpeed = new ParticleSystem.MinMaxCurve(Mathf.Abs(jointSpeed) * speedRate);

            particlesParent.position = new Vector3(contact.point.x, contact.point.y, transform.position.z);
            // Turns the emitter so its up axis follows the contact normal: a normal of (0,1) gives
            // 90 - 90 = 0 degrees.
            particlesParent.rotation = Quaternion.Euler(0, 0,
                Mathf.Atan2(contact.normal.y, contact.normal.x) * Mathf.Rad2Deg - 90);
            // Positive joint speed picks the forward offsets; zero or negative speed picks the
            // back ones.
            particles.inner.localEulerAngles = jointSpeed > 0 ? rotationForward : rotationBack;
            particles.inner.localPosition = jointSpeed > 0 ? posForward : posBack;

            emitParticles = false;
        }

        protected struct WheelParticles {
            public readonly ParticleSystem system;
            public readonly Transform inner;

            public WheelParticles(ParticleSystem system, Transform inner) {
                this.system = system;
                this.inner = inner;
            }
        }
    }
}

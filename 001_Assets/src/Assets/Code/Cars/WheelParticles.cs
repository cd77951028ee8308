/*
 * Supplies the wheel-particle base class with a particle system and an inner transform assigned in
 * the inspector. FormerlySerializedAs keeps values that were saved under the older mudParticles
 * field name.
 */
using Assets.Code.Cars;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code
{
    class WheelParticles : WheelParticlesBase
    {
        [NotNull]
        [SerializeField]
        [FormerlySerializedAs("mudParticles")]
        ParticleSystem wheelParticles;

        [NotNull]
        [SerializeField]
        Transform particlesInner;

        /// <summary>
        /// The result is always present, because both serialized references are wrapped directly.
        /// </summary>
        protected override Option<Assets.Code.Cars.WheelParticlesBase.WheelParticles> getWheelParticlesOpt()
            => new Assets.Code.Cars.WheelParticlesBase.WheelParticles(wheelParticles, particlesInner).some();
    }
}

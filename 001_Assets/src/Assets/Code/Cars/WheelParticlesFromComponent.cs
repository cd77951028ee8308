/*
 * Supplies the wheel-particle base class by finding a particle system inside the searchIn
 * hierarchy instead of taking a direct reference.
 */
using Assets.Code.Cars;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code
{
    class WheelParticlesFromComponent : WheelParticlesBase
    {
        [NotNull]
        [SerializeField]
        Transform searchIn;

        protected override Option<WheelParticles> getWheelParticlesOpt() {
            // This yields none when no ParticleSystem exists on searchIn or its children;
            // otherwise, the found system's own transform is used.
            var maybeParticles = searchIn.GetComponentInChildren<ParticleSystem>().opt();
            return maybeParticles
                .map(ps => new WheelParticles(ps, ps.transform));    
        }
    }
}

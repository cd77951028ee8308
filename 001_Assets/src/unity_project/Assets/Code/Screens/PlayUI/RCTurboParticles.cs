/*
 * Caches the emission modules of all its particle systems on Awake and switches them off, so
 * setEmission can toggle every one of them together.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class RCTurboParticles : CarParticles, IMB_Awake {
    ParticleSystem.EmissionModule[] emissions;

    public void Awake() {
      emissions = particles.map(p => p.emission);
      setEmission(false);
    }

    /// <summary>
    /// Uses emissions filled in Awake, so it must not be called before Awake.
    /// </summary>
    public void setEmission(bool enabled) {
      for (var idx = 0; idx < emissions.Length; idx++) {
        emissions[idx].enabled = enabled;
      }
    }
  }
}

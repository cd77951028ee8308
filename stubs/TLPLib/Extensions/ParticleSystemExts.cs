// Replacement of the library's extensions on particle systems.
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class ParticleSystemExts {
    /// <summary>Turns the system's emission on or off.</summary>
    public static void setEmissionEnabled(this ParticleSystem particles, bool enabled) {
      var emission = particles.emission;
      emission.enabled = enabled;
    }
  }
}

using System.Collections.Generic;
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// Water (or mud, ...) that splashes where something falls in: the current world's splash particle for this
  /// object's tag, its emission scaled by the world's multiplier.
  /// </summary>
  public class WaterSplash : MonoBehaviour, IMB_OnTriggerEnter2D {
    static IReadOnlyList<WorldBindingLevelPart.SplashParticleData> worldParticles =
      new WorldBindingLevelPart.SplashParticleData[0];

    public static void initWorld(List<WorldBindingLevelPart.SplashParticleData> splashParticles) =>
      worldParticles = splashParticles;

    public void OnTriggerEnter2D(Collider2D other) {
      foreach (var data in worldParticles) {
        if (!data.particle || !CompareTag(data.tag)) continue;
        var splash = Instantiate(data.particle, other.transform.position, Quaternion.identity);
        foreach (var particles in splash.GetComponentsInChildren<ParticleSystem>()) {
          var emission = particles.emission;
          var rate = emission.rateOverTime;
          rate.constant *= data.emitCountMultiplier;
          emission.rateOverTime = rate;
        }
      }
    }
  }
}

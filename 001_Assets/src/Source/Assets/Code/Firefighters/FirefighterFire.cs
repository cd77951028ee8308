/*
 * A fire whose hit points count seconds of spraying. Awake tags it so cannons accept it, records
 * each child particle system's starting emission rate, and sets hp to lifeTime. takeDamage lowers
 * hp and scales emission between 10% and 100% of the start rate. At zero it fires fireExtinguished
 * once, disables its trigger colliders so cannons move on, swaps the looping sound for the
 * extinguished sound, and sets emission to zero.
 */
using System.Linq;
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.Firefighters {
  class FirefighterFire : MonoBehaviour {
    public float lifeTime = 2;
    public UnityEvent fireExtinguished;
    public modules.module_sounds.SoundInfo extinguishedSound;

    float hp;
    bool finished;
    ParticleData[] particles;
    modules.module_sounds.ContinuousSoundPlayer sound;

    /// <summary>
    /// MinMaxCurve is a struct, so the edited copy in rate must be written back to the emission
    /// module to take effect.
    /// </summary>
    class ParticleData {
      public ParticleSystem.EmissionModule em;
      public ParticleSystem.MinMaxCurve rate;
      public readonly float startRate;

      public ParticleData(ParticleSystem.EmissionModule em, ParticleSystem.MinMaxCurve rate, float startRate) {
        this.em = em;
        this.rate = rate;
        this.startRate = startRate;
      }
    }

    void Awake() {
      particles = (from ps in GetComponentsInChildren<ParticleSystem>()
                   let em = ps.emission
                   let rate = em.rateOverTime
                   let startRate = rate.constantMax
                   select new ParticleData(em, rate, startRate)).ToArray();

      gameObject.tag = unity_setting_handles.Tags.fire;
      hp = lifeTime;
    }

    void Start() {
      sound = GetComponent<modules.module_sounds.ContinuousSoundPlayer>();
      if (sound) sound.play();
    }

    public void takeDamage(float ammount) {
      // After extinguishing, further damage is ignored entirely, which leaves emission at zero.
      if (finished) return;
      hp -= ammount;
      if (hp <= 0f) {
        finished = true;
        if (fireExtinguished != null) {
          fireExtinguished.Invoke();
        }
        // disable all triggers
        foreach (var coll in GetComponents<Collider2D>()) {
          if (coll.isTrigger) coll.enabled = false;
        }
        if (sound) sound.stop();
        if (extinguishedSound) extinguishedSound.play();
      }

      for (var i = 0; i < particles.Length; i++) {
        var particle = particles[i];
        // For example, startRate 100, lifeTime 2 and hp 1 give Lerp(10, 100, 0.5) = 55.
        var newVal = Mathf.Lerp(particle.startRate * 0.1f, particle.startRate, hp / lifeTime);
        if (hp <= 0f) {
          newVal = 0f;
        }
        particle.rate.constantMax = newVal;
        particle.em.rateOverTime = particle.rate;
      }
    }
  }
}

/*
 * Fades the particle system's start color alpha linearly over the system's duration, counting from
 * when the component was enabled.
 */
using UnityEngine;

using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Textures.Props.Zombie_Race.miniScripts {
    [RequireComponent(typeof(ParticleSystem))]
    class ChangeParticleStartColorOverTime : MonoBehaviour, IMB_OnEnable, IMB_Update
    {
        private ParticleSystem.MainModule ps;
        private float time;
        private float savedTime;

        public void OnEnable() {
            ps = gameObject.GetComponent<ParticleSystem>().main;
            time = ps.duration;
            savedTime = Time.time;
        }

        public void Update() {
            var currTime = Time.time - savedTime;
            // Alpha is 1 - elapsed/duration; with duration 4, one second after enabling gives
            // 0.75.
            ps.startColor = ps.startColor.color.withAlpha(1 - currTime/ time);
        }
    }
}

/*
 * On a collision with a layer in layerMask, adds hpToChange to the shared health and sets the hit
 * flag for negative changes. A static cooldown, shared with ChangingHealthTrigger, throttles it.
 */
using UnityEngine;

using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager {
    class ChangingHealth : MonoBehaviour, IMB_OnCollisionEnter2D
    {
        public LayerMask layerMask = 0;
        public int hpToChange = 1;

        [HideInInspector] public static float savedTime = 0;
        [HideInInspector] public static float delay = 1.5f;
        public float Delay = 1.5f;

        public void OnCollisionEnter2D(Collision2D collision) {

            var layer = collision.gameObject.layer;
            if ((1 << layer & layerMask) == 0) return;
            
            if (savedTime > Time.time) return;
            // Copies this instance's Delay into the static delay, which ChangingHealthTrigger also
            // uses.
            delay = Delay;
            savedTime = Time.time + delay;

            if (HealthManager.cur == null) return;

            HealthManager.cur.health += hpToChange;
            if (hpToChange < 0) HealthManager.cur.hit = true;
        }
    }
}

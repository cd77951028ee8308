/*
 * The trigger form of ChangingHealth. It uses the same static savedTime and delay, so a change
 * from either component blocks both for delay seconds.
 */
using UnityEngine;

using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager {
    class ChangingHealthTrigger : MonoBehaviour, IMB_OnTriggerEnter2D
    {
        /// <summary>
        /// The default mask has every bit set, so all layers pass.
        /// </summary>
        public LayerMask layerMask = ~new LayerMask();
        public int hpToChange = 1;

        public void OnTriggerEnter2D(Collider2D collision) {
            var layer = collision.gameObject.layer;
            if ((1 << layer & layerMask) == 0) return;

            if (ChangingHealth.savedTime > Time.time) return;
            // The cooldown is consumed before the null check, even when no HealthManager exists.
            ChangingHealth.savedTime = Time.time + ChangingHealth.delay;

            if (HealthManager.cur == null) return;

            HealthManager.cur.health += hpToChange;
            if (hpToChange < 0) HealthManager.cur.hit = true;
        }
    }
}

/*
 * Each physics step, invokes evt once when shared health equals hp; once health moves to another
 * value, reaching hp again fires it again.
 */
using UnityEngine;
using UnityEngine.Events;

using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager
{
    class OnHealthEvent : MonoBehaviour, IMB_FixedUpdate {
        public int hp = 0;
        public UnityEvent evt = null;

        private bool triggered = false;
        public void FixedUpdate() {
            if (HealthManager.cur.health != hp) {
                triggered = false;
                return;
            }
            if (triggered) return;

            evt.Invoke();

            triggered = true;
        }
    }
}

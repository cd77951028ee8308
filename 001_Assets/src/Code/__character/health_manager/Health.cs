/*
 * Connects the shared HealthManager.cur to scene events. Awake creates or resets shared health to
 * hp and records that as the maximum. Each physics step, FixedUpdate turns the hit flag into
 * eventOnHpLoss, clamps health to the maximum, and fires eventToDie once health is zero or below.
 * onRevive restores health and re-arms the death event.
 */
using Assets.Code.Cars.events;
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager
{
    public class Health : MonoBehaviour, IMB_Awake, IMB_FixedUpdate, IOnCarRevive {
        public int hp;
        public UnityEvent eventOnHpLoss;
        public UnityEvent eventToDie;

        private int maxHp;
        private bool triggered;
        
        public void Awake () {
            if (HealthManager.cur == null)
                HealthManager.Init(hp);
			else
                HealthManager.cur.health = hp;

            maxHp = hp;
        }

        public void FixedUpdate() {
            if (HealthManager.cur.hit){
				eventOnHpLoss.Invoke();
				HealthManager.cur.hit = false;
			}

			if (HealthManager.cur.health > maxHp) {
				HealthManager.cur.health = maxHp;
			}

			// triggered keeps eventToDie to one call until onRevive clears it.
			if (triggered) return;
            if (HealthManager.cur.health > 0) return;

            eventToDie.Invoke();
            triggered = true;
		}

        public void onRevive() {
            HealthManager.cur.hit = false;
            HealthManager.cur.health = hp;
            triggered = false;
        }
    }
}

/*
 * Plays the sound effect at the entering collider's position when an object on the Body layer
 * enters the trigger; with onlyOnce set, only the first such entry plays.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;
using Assets.modules.module_sounds;
using unity_setting_handles;

namespace Assets.Code.Sounds
{
    class SoundEffectOnTrigger : SoundEffectPlayer, IMB_OnTriggerEnter2D
    {
        public bool onlyOnce = false;
        bool triggered = false;

        public void OnTriggerEnter2D(Collider2D collision)
        {
            if (onlyOnce && triggered) return;

            if (collision.gameObject.layer == (int)Layers.Body)
            {
                // Set only for Body-layer entries, so other layers never use up the single play.
                triggered = true;
                playAtPosition(collision.transform.position);
            }   
        }
    }
}

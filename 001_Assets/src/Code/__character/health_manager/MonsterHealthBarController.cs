/*
 * Shows or hides a set of sprites from the sibling MonsterHealth's hp each physics step. Each
 * sprite stays visible while hp is above its threshold.
 */
using UnityEngine;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager
{
    [RequireComponent(typeof(MonsterHealth))]
    internal class MonsterHealthBarController : MonoBehaviour, IMB_FixedUpdate, IMB_Awake
    {
        public SpriteRenderer[] sprites;
        /// <summary>
        /// Thresholds are paired with sprites by index, so this array needs at least as many
        /// entries as sprites.
        /// </summary>
        public int[] onHpDisable;

        private MonsterHealth mh;

        public void Awake() {
            mh = gameObject.GetComponent<MonsterHealth>();
        }

        public void FixedUpdate() {
            var ind = 0;
            foreach (var sprite in sprites) {
                ControlHealthSprite(onHpDisable[ind], sprite);
                ind++;
            }
        }

        void ControlHealthSprite(int hp, SpriteRenderer sr) {
            // With threshold 1, hp 2 shows the sprite; hp 1 or 0 hides it.
            if (mh.hp.value > hp) sr.enabled = true;
            else sr.enabled = false;
        }
    }
}

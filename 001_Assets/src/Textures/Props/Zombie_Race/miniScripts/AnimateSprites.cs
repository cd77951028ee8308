/*
 * Cycles the SpriteRenderer through sprites, advancing one frame once more than seconds have
 * passed since the last change.
 */
using UnityEngine;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Textures.Props.Zombie_Race.miniScripts {
    [RequireComponent(typeof (SpriteRenderer))]
    class AnimateSprites : MonoBehaviour, IMB_Update, IMB_Awake
    {
        public Sprite[] sprites = null;
        public float seconds = 0.2f;
        
        private float savedTime = 0;
        private int ind = 0;
        
        private SpriteRenderer sr;

        public void Awake() {
            sr = gameObject.GetComponent<SpriteRenderer>();
        }

        public void Update() {
            if (sprites == null) return;
            if (savedTime + seconds >= Time.time) return;

            // The wrap is checked before indexing, so with three sprites the order is 0, 1, 2, 0.
            if (ind == sprites.Length) ind = 0;

            savedTime = Time.time;
            sr.sprite = sprites[ind];
            ind++;
        }
    }
}

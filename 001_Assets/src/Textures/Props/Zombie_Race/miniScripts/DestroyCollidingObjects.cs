/*
 * Destroys any object that hits this one in 2D physics if that object's layer is set in the
 * configured layer mask.
 */
using System;
using UnityEngine;
using com.beltelor.TLPLib.Components.Interfaces;
using Action = System.Action;

namespace Assets.Textures.Props.Zombie_Race.miniScripts {
    class DestroyCollidingObjects : MonoBehaviour, IMB_OnCollisionEnter2D {
        public LayerMask layerMask = 0;

        public void OnCollisionEnter2D(Collision2D collision) {
            var layer1 = collision.gameObject.layer;
            // The layer becomes a single bit (layer 3 gives 8) that is tested against the mask;
            // with the default mask of 0, nothing is destroyed.
            if ((1 << layer1 & layerMask) == 0) return;
            Destroy(collision.gameObject);
        }
    }
}

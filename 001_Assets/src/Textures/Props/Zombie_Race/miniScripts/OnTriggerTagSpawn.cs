/*
 * When an object whose tag equals tagMask enters the trigger, instantiates each prefab in
 * objectToSpawn at this object's position. Each copy can be parented to the entering collider and
 * moved to a random x within its bounds.
 */
using AdvancedInspector;
using UnityEngine;

using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Textures.Props.Zombie_Race.miniScripts {
	class OnTriggerTagSpawn : MonoBehaviour, IMB_OnTriggerEnter2D {
		public bool onlyOnce = true;
		public bool onCollidingObject = false;
		public bool RandomXInCol = false;

		[TextField(TextFieldType.Tag)]
		public string tagMask;
		public GameObject[] objectToSpawn;

		private bool triggered;
		
		public void OnTriggerEnter2D(Collider2D collision) {
			if (!enabled) return;
			if (objectToSpawn == null) return;
			if (onlyOnce && triggered) return;

			var tag = collision.gameObject.tag;
			if (tag != tagMask) return;
			// Set only after a tag match, so objects with other tags do not use up onlyOnce.
			triggered = true;
			
			
			foreach (var obj in objectToSpawn) {
				var go = Instantiate(obj, gameObject.transform.position, Quaternion.identity);
				if (onCollidingObject) go.transform.parent = collision.transform;
                // The random x lies between the collider's world bounds; y and z stay at the spawn
                // position.
                if (RandomXInCol) 
                    go.transform.position = new Vector3(
                        Random.Range(collision.bounds.min.x, collision.bounds.max.x), 
                        go.transform.position.y, 
                        go.transform.position.z
                    );
			}
		}
	}
}

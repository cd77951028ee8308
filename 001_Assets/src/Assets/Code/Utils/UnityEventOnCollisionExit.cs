/*
 * Fires the configured events when a 2D collision ends with an object on one of the chosen layers,
 * by default only on the first such exit.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Code.Utils {
	public class UnityEventOnCollisionExit : MonoBehaviour, IMB_OnCollisionExit2D {
		[SerializeField] LayerMask layerMask;
		[SerializeField, FormerlySerializedAs("onTrigger")] UnityEvent unityEvent;

		[SerializeField] bool onlyOnce = true;

		[SerializeField, NotNull, AdvancedInspector.CreateDerived]
		Assets.modules.code_events.Events.CodeEvent[] codeEvents =
			Assets.modules.code_events.Events.CodeEvent.empty;

		[SerializeField, NotNull, AdvancedInspector.CreateDerived]
		Assets.modules.code_events.Events.CodeEventGameObject[] codeEventCollision = 
			Assets.modules.code_events.Events.CodeEventGameObject.empty;

		private bool triggered = false;

		public void OnCollisionExit2D(Collision2D collision) {
			if (!enabled) return;
			if (unityEvent == null && !codeEvents.isSet()) return;
			if (onlyOnce && triggered) return;
				
			int oLayer = collision.gameObject.layer;
			// Shift binds tighter than &, so this tests the collided layer's bit in the mask; for
			// example, layer 8 tests the value 256.
			if ((1 << oLayer & layerMask) == 0) return;
			// The flag is set before the handlers run, so under onlyOnce a later exit is ignored
			// even if a handler throws.
			triggered = true;

			codeEvents.invoke();
			codeEventCollision.invoke(collision.gameObject);
			unityEvent?.Invoke();
		}
	}
}

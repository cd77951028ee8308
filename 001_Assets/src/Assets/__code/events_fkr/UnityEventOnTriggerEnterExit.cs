/*
 * Two components that turn 2D trigger contacts by Body-layer colliders into events.
 * UnityEventOnTriggerEnterExit counts Body colliders inside the trigger. It fires enter events
 * when the count goes from 0 to 1 and exit events when it returns to 0. With onlyOnce, each side
 * reacts only to its first Body contact. UnityEventOnTriggerEnterExitPrecise ignores enter and
 * exit callbacks. OnTriggerStay2D raises a flag, and FixedUpdate compares it with the previous
 * state and fires enter or exit on a change.
 */
using Assets.modules.code_events.Events;
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.modules.code_events_fkr.Triggers
{
    [HelpAttribute(HelpType.Info,HelpPosition.Right,"onExit might not fire sometimes. Use UnityEventOnTriggerEnterExitPrecise if you want to ensure that onExit fires all the time.")]
    public class UnityEventOnTriggerEnterExit : MonoBehaviour, IMB_OnTriggerEnter2D, IMB_OnTriggerExit2D 
	{
		[SerializeField, FormerlySerializedAs("onEnter")] private UnityEvent onEnterUnityEvent;
		[SerializeField, FormerlySerializedAs("onExit")] private UnityEvent onExitUnityEvent;
	
		[SerializeField] private bool onlyOnce = true;
		[SerializeField, NotNull, CreateDerived] private CodeEvent[] onEnterCodeEvent = CodeEvent.empty;
		[SerializeField, NotNull, CreateDerived] private CodeEvent[] onExitCodeEvent = CodeEvent.empty;
		[SerializeField, NotNull, CreateDerived] private CodeEventGameObject[] onEnterCodeEventCollision = CodeEventGameObject.empty;
		[SerializeField, NotNull, CreateDerived] private CodeEventGameObject[] onExitCodeEventCollision = CodeEventGameObject.empty;

		/// <summary>
		/// The number of Body colliders counted as inside. It lets a car with several Body
		/// colliders produce one enter and one exit.
		/// </summary>
		private int collidersInside;
		private bool triggeredEnter;
		private bool triggeredExit;
		
		public void OnTriggerEnter2D(Collider2D collision) {
			if (!enabled) return;
			// If we have nothing to do, don't.
			if (onEnterUnityEvent == null && !onEnterCodeEvent.isSet()) return;
			// After the first Body enter, later enters are ignored entirely, so the count stops
			// growing while exits still decrement it.
			if (onlyOnce && triggeredEnter) return;
			
			if (collision.gameObject.layer == (int) Layers.Body) {
				collidersInside++;
				triggeredEnter = true;
				// Only the collider that takes the count from 0 to 1 fires. For example, with two
				// body colliders entering, the first makes 1 and fires; the second makes 2 and
				// does not.
				if (collidersInside == 1) {
					onEnterCodeEvent.invoke();
					onEnterCodeEventCollision.invoke(collision.gameObject);
					onEnterUnityEvent?.Invoke();
				}
			}
		}

		public void OnTriggerExit2D(Collider2D collision) {
			if (!enabled) return;
			// If we have nothing to do, don't.
			if (onExitUnityEvent == null && !onExitCodeEvent.isSet()) return;
			if (onlyOnce && triggeredExit) return;

			if (collision.gameObject.layer == (int) Layers.Body) {
				collidersInside--;
				triggeredExit = true;
				// Fires when the last counted Body collider leaves, passing that collider's object
				// to the collision events.
				if (collidersInside == 0) {
					onExitCodeEvent.invoke();
					onExitCodeEventCollision.invoke(collision.gameObject);
					onExitUnityEvent?.Invoke();
				}
			}
		}
	}

	/// <summary>
	/// OnTriggerExit2D and OnTriggerExit2D sometime don't fire when an object enters trigger. Use this component
	/// if you want to have a guarantee that onEnter/onExit will fire.
	/// </summary>
	public class UnityEventOnTriggerEnterExitPrecise : MonoBehaviour, IMB_OnTriggerStay2D, IMB_FixedUpdate {
        [SerializeField, NotNull, CreateDerived] private CodeEvent[] onEnterCodeEvent = CodeEvent.empty;
        [SerializeField, NotNull, CreateDerived] private CodeEvent[] onExitCodeEvent = CodeEvent.empty;
        
        /// <summary>
        /// Set by any Body-layer stay callback since the last FixedUpdate.
        /// </summary>
        private bool triggeredStay;
        private bool isInside;

        public void OnTriggerStay2D(Collider2D collision) {
            if (collision.gameObject.layer == (int) Layers.Body) {
                triggeredStay = true;
            }
        }

        public void FixedUpdate() {
            // There has been an update in *enter* value.
            if (triggeredStay != isInside) {
                isInside = triggeredStay;
                if (isInside) {
                    onEnterCodeEvent.invoke();
                }
                else {
                    onExitCodeEvent.invoke();
                }
            }

            // Clearing the flag here means a missing stay in the next step is read as leaving.
            triggeredStay = false;
        }
    }
}

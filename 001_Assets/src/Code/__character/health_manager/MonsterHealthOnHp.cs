/*
 * Fires codeEvents and onHp the first time the sibling MonsterHealth's hp takes the configured
 * value. Start subscribes for a single matching event, and OnDestroy unsubscribes.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Logger;

namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager
{
	[RequireComponent(typeof(MonsterHealth))]
	internal class MonsterHealthOnHp : MonoBehaviour, IMB_Start, IMB_OnDestroy
	{
		[SerializeField, NotNull, CreateDerived] private CodeEvent[] codeEvents = CodeEvent.empty;
		[SerializeField] private int hp;
		[SerializeField] private UnityEvent onHp;
		
		private ISubscription subscription = Subscription.empty;

		public void Start() {
			var mh = gameObject.GetComponent<MonsterHealth>();
			// A target equal to startingHp is rejected: it logs an error naming the object's
			// hierarchy path and does not subscribe, so these events never fire.
			if (mh.startingHp == this.hp) {
				Log.d.error("\"Monster Health On Hp -> Hp\" can't be equal to \"Monster Health -> Starting Hp\" on object: "+GetRecursiveName(gameObject));
			} else {
				// The filter passes only the configured value, and the subscription ends after its
				// first event, so later returns to that value do nothing.
				subscription = mh.hp.filter(hp => hp == this.hp).subscribeForOneEvent(NoOpDisposableTracker.instance, _ => {
					codeEvents.invoke();
					onHp.Invoke();
				});
			}
		}

		public void OnDestroy() => subscription.unsubscribe();

		/// <summary>
		/// Builds a path such as "child &lt;- parent &lt;- root" by recursing up the transform
		/// parents.
		/// </summary>
		string GetRecursiveName(GameObject go) => go.name+(go.transform.parent != null ? " <- "+this.GetRecursiveName(go.transform.parent.gameObject) : "");
	}
}

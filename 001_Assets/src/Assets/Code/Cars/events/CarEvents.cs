/*
 * Subscribes in Awake to the current car's optional health and passes every known hit-point value
 * to the configured hooks. The subscription is removed in OnDestroy.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using static Assets.Code.Screens.PlayScreen;

namespace Code.Cars.events {
  public class CarEvents : MonoBehaviour, IMB_Awake, IMB_OnDestroy {
    [SerializeField, CreateDerived] CarEventOnHpChange[] onHpChanged;
    ISubscription hpSubscription;
    
    public void Awake() {
      // Combines the optional current car with its optional health into one reactive optional
      // hit-point value.
      var healthOptRx = rxCarInstance.optFlatMap(
        car => car.healthOpt.map(h => h.currentHealth.asVal()).extract());

      hpSubscription = healthOptRx.subscribe(
        NoOpDisposableTracker.instance,
        hpOpt => {
          // A None value, meaning no car or no health, notifies no hook.
          foreach (var hp in hpOpt) {
            foreach (var h in onHpChanged) {
              h.onHpChanged(hp);
            }
          }
        }
      );
    }

    public void OnDestroy() => hpSubscription.unsubscribe();
  }
}

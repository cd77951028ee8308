/*
 * Abstract hook that receives a car's new hit points. It comes with a variant that forwards the
 * value to nested hooks after a configurable delay.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Concurrent;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Cars.events {
  public abstract class CarEventOnHpChange : ComponentMonoBehaviour {
    public abstract void onHpChanged(uint newHp);
  }

  public sealed class CarEventOnHpChangeDelayed : CarEventOnHpChange {
    [SerializeField, CreateDerived] CarEventOnHpChange[] events;
    [SerializeField] float delaySeconds;
    [SerializeField] TimeScale timeScale = TimeScale.Unscaled;

    public override void onHpChanged(uint newHp) {
      // When there are no nested hooks, nothing is scheduled. The lambda captures newHp, so each
      // nested hook gets the value from the moment of the change.
      if (events != null && events.Length > 0)
        ASync.WithDelay(delaySeconds, () => {
          foreach (var e in events) {
            e.onHpChanged(newHp);
          }
        }, timeScale: timeScale);
    }
  }
}

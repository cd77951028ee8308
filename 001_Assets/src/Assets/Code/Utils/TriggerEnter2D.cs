using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Pushes each collider that enters a trigger of this object.</summary>
  public class TriggerEnter2D : MonoBehaviour, IMB_OnTriggerEnter2D {
    readonly Subject<Collider2D> _triggerEnter = new Subject<Collider2D>();
    public IObservable<Collider2D> triggerEnter => _triggerEnter;

    public void OnTriggerEnter2D(Collider2D collision) => _triggerEnter.push(collision);
  }
}

using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Pushes each collider that leaves a trigger of this object.</summary>
  public class TriggerExit2D : MonoBehaviour, IMB_OnTriggerExit2D {
    readonly Subject<Collider2D> _triggerExit = new Subject<Collider2D>();
    public IObservable<Collider2D> triggerExit => _triggerExit;

    public void OnTriggerExit2D(Collider2D collision) => _triggerExit.push(collision);
  }
}

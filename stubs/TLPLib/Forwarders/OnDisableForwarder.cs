// Replacement of the library's OnDisableForwarder: a script that tells each time its object is disabled.
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.TLPLib.Components.Forwarders {
  public class OnDisableForwarder : MonoBehaviour, IMB_OnDisable {
    readonly Subject<Unit> _onEvent = new Subject<Unit>();
    public IObservable<Unit> onEvent => _onEvent;

    public void OnDisable() => _onEvent.push(F.unit);
  }
}

// Replacement of the library's UIDownUpForwarder: a script on a UI object that passes the event system's pointer
// downs and ups on that object on as observables, and tells whether the pointer is down on it.
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.TLPLib.Components {
  public class UIDownUpForwarder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    readonly Subject<Unit> _onDown = new Subject<Unit>(), _onUp = new Subject<Unit>();
    public IObservable<Unit> onDown => _onDown;
    public IObservable<Unit> onUp => _onUp;
    public bool isDown { get; private set; }

    public void OnPointerDown(PointerEventData eventData) {
      isDown = true;
      _onDown.push(F.unit);
    }

    public void OnPointerUp(PointerEventData eventData) {
      isDown = false;
      _onUp.push(F.unit);
    }
  }
}

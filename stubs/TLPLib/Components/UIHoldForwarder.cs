// Replacement of the library's UIHoldForwarder: a script on a UI object that tells where the pointer holds it
// (its screen position while held down there, None when not) and, in every frame after the press while it is held,
// that position.
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.TLPLib.Components {
  public class UIHoldForwarder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
    readonly IRxRef<Option<Vector3>> _isHeldDown = RxRef.a(F.none<Vector3>());
    readonly Subject<Vector3> _onHoldEveryFrame = new Subject<Vector3>();
    public IRxVal<Option<Vector3>> isHeldDown => _isHeldDown;
    public IObservable<Vector3> onHoldEveryFrame => _onHoldEveryFrame;
    int pressFrame = -1;

    public void OnPointerDown(PointerEventData eventData) {
      _isHeldDown.value = F.some((Vector3) eventData.position);
      pressFrame = Time.frameCount;
    }
    public void OnDrag(PointerEventData eventData) => _isHeldDown.value = F.some((Vector3) eventData.position);
    public void OnPointerUp(PointerEventData eventData) => _isHeldDown.value = F.none<Vector3>();

    void Update() {
      if (Time.frameCount == pressFrame) return; // the press's own frame has its position from isHeldDown
      foreach (var position in _isHeldDown.value) _onHoldEveryFrame.push(position);
    }
  }
}

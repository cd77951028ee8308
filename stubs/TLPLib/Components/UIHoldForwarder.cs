// Replacement of the library's UIHoldForwarder: a script on a UI object that tells where the pointer holds it
// (its screen position while held down there, None when not) and, in every other frame while it is held, that
// position: a frame of the press or of a drag has it from isHeldDown, so each frame gives it once.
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
    int givenFrame = -1;

    public void OnPointerDown(PointerEventData eventData) => heldAt(eventData.position);
    public void OnDrag(PointerEventData eventData) => heldAt(eventData.position);
    public void OnPointerUp(PointerEventData eventData) => _isHeldDown.value = F.none<Vector3>();

    void heldAt(Vector3 position) {
      _isHeldDown.value = F.some(position);
      givenFrame = Time.frameCount;
    }

    void Update() {
      if (Time.frameCount == givenFrame) return; // this frame's position was given by isHeldDown
      foreach (var position in _isHeldDown.value) _onHoldEveryFrame.push(position);
    }
  }
}

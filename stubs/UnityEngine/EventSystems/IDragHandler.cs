// Stand-in for UnityEngine.EventSystems.IDragHandler: the event system calls it on the scripts under the press when the pointer moves while held.
namespace UnityEngine.EventSystems {
  public interface IDragHandler {
    void OnDrag(PointerEventData eventData);
  }
}

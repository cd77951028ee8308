// Stand-in for UnityEngine.EventSystems.IPointerUpHandler: the event system calls it on the scripts that got the pointer down when the pointer goes up.
namespace UnityEngine.EventSystems {
  public interface IPointerUpHandler {
    void OnPointerUp(PointerEventData eventData);
  }
}

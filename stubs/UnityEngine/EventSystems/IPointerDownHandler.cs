// Stand-in for UnityEngine.EventSystems.IPointerDownHandler: the event system calls it on the pressed object's scripts when the pointer goes down on it.
namespace UnityEngine.EventSystems {
  public interface IPointerDownHandler {
    void OnPointerDown(PointerEventData eventData);
  }
}

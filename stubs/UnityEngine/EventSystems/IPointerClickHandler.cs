// Stand-in for UnityEngine.EventSystems.IPointerClickHandler: the event system calls it on the clicked object's scripts.
namespace UnityEngine.EventSystems {
  public interface IPointerClickHandler {
    void OnPointerClick(PointerEventData eventData);
  }
}

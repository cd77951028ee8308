// Stand-in for UnityEngine.EventSystems.IScrollHandler: called on a script that an event sends a scroll to.
namespace UnityEngine.EventSystems {
  public interface IScrollHandler {
    void OnScroll(PointerEventData eventData);
  }
}

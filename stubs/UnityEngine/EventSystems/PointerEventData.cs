// Stand-in for UnityEngine.EventSystems.PointerEventData: the pointer event handed to the handlers.
namespace UnityEngine.EventSystems {
  public class PointerEventData { }
}

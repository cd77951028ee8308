// Stand-in for UnityEngine.EventSystems.PointerEventData: the pointer event handed to the handlers.
namespace UnityEngine.EventSystems {
  public class PointerEventData {
    /// <summary>The pointer's screen position, in pixels.</summary>
    public Vector2 position { get; set; }
    /// <summary>The movement since the last event.</summary>
    public Vector2 delta { get; set; }
  }
}

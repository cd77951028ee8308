// Stand-in for UnityEngine.EventSystems.PointerEventData: the pointer event handed to the handlers.
namespace UnityEngine.EventSystems {
  public class PointerEventData {
    public PointerEventData() { }
    public PointerEventData(EventSystem eventSystem) { }

    /// <summary>The pointer's screen position, in pixels.</summary>
    public Vector2 position { get; set; }
    /// <summary>The movement since the last event.</summary>
    public Vector2 delta { get; set; }
    /// <summary>How far the scroll wheel turned (y: up and down).</summary>
    public Vector2 scrollDelta { get; set; }
  }
}

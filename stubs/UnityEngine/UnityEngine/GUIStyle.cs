// Stand-in for UnityEngine.GUIStyle: how an immediate-mode UI element looks; kept, not drawn.
namespace UnityEngine {
  public class GUIStyle {
    /// <summary>The look in the element's normal state.</summary>
    public GUIStyleState normal { get; set; } = new GUIStyleState();
  }
}

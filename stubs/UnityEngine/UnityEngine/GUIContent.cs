// Stand-in for UnityEngine.GUIContent: what an immediate-mode UI element shows (so far only the empty content).
namespace UnityEngine {
  public class GUIContent {
    public static readonly GUIContent none = new GUIContent();
  }
}

// Stand-in for UnityEngine.GUIStyleState: one state's look of a GUIStyle.
namespace UnityEngine {
  public class GUIStyleState {
    public Texture2D background { get; set; }
  }
}

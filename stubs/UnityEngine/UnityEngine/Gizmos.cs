// Stand-in for UnityEngine.Gizmos: the editor's drawing in the scene view. There is no scene view: the colour is
// kept and the shapes are not drawn.
namespace UnityEngine {
  public static class Gizmos {
    public static Color color { get; set; } = Color.white;

    public static void DrawLine(Vector3 from, Vector3 to) { }
    public static void DrawRay(Vector3 from, Vector3 direction) { }
    public static void DrawSphere(Vector3 center, float radius) { }
  }
}

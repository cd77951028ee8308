// Stand-in for UnityEngine.MeshRenderer: a renderer for the object's MeshFilter; nothing is drawn.
namespace UnityEngine {
  public class MeshRenderer : Renderer { }
}

// Stand-in for UnityEngine.MeshFilter: the mesh a mesh renderer would draw.
namespace UnityEngine {
  public sealed class MeshFilter : Component {
    [SerializeField] Mesh _mesh;
    public Mesh mesh { get => _mesh; set => _mesh = value; }
  }
}

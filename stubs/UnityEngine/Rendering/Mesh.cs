// Stand-in for UnityEngine.Mesh: holds its vertex data; nothing is drawn.
namespace UnityEngine {
  public sealed class Mesh : Object {
    Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
    Color[] _colors = new Color[0];
    Vector2[] _uv = new Vector2[0];
    int[] _triangles = new int[0];

    public int vertexCount => _vertices.Length;
    public Vector3[] vertices { get => (Vector3[]) _vertices.Clone(); set => _vertices = (Vector3[]) value.Clone(); }
    /// <summary>
    /// Triangles are kept without Unity's check that every index names an existing vertex, so a bad
    /// index only shows up as an exception in RecalculateNormals.
    /// </summary>
    public int[] triangles { get => (int[]) _triangles.Clone(); set => _triangles = (int[]) value.Clone(); }
    public Vector2[] uv { get => (Vector2[]) _uv.Clone(); set => _uv = (Vector2[]) value.Clone(); }
    public Color[] colors { get => (Color[]) _colors.Clone(); set => _colors = (Color[]) value.Clone(); }
    public Vector3[] normals { get => (Vector3[]) _normals.Clone(); set => _normals = (Vector3[]) value.Clone(); }

    /// <summary>Each vertex's normal: the normalized sum of the normals of the triangles it belongs to.</summary>
    public void RecalculateNormals() {
      var sums = new Vector3[_vertices.Length];
      for (var i = 0; i + 2 < _triangles.Length; i += 3) {
        int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
        var n = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]).normalized;
        sums[a] += n;
        sums[b] += n;
        sums[c] += n;
      }
      for (var i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
      _normals = sums;
    }
  }
}

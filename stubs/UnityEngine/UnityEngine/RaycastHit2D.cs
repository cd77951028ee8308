// Stand-in for UnityEngine.RaycastHit2D: what a 2D ray query hit; true when it hit something.
namespace UnityEngine {
  public struct RaycastHit2D {
    public Collider2D collider { get; }
    public Vector2 point { get; }
    public Vector2 normal { get; }
    /// <summary>How far along the ray the hit is.</summary>
    public float distance { get; }

    internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance) {
      this.collider = collider;
      this.point = point;
      this.normal = normal;
      this.distance = distance;
    }

    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
  }
}

// Stand-in for UnityEngine.ContactPoint2D: where two colliders touch. With no simulation, a contact is worked
// out from the colliders' bounds.
namespace UnityEngine {
  public struct ContactPoint2D {
    /// <summary>The point on the collider's bounds nearest to the other collider's centre.</summary>
    public Vector2 point { get; }
    /// <summary>Points from the collider to the other collider (up, for an object resting on the ground).</summary>
    public Vector2 normal { get; }
    public Collider2D collider { get; }
    public Collider2D otherCollider { get; }

    internal ContactPoint2D(Collider2D collider, Collider2D otherCollider) {
      this.collider = collider;
      this.otherCollider = otherCollider;
      var bounds = collider.bounds;
      var centre = (Vector2) otherCollider.bounds.center;
      point = new Vector2(
        Mathf.Clamp(centre.x, bounds.min.x, bounds.max.x), Mathf.Clamp(centre.y, bounds.min.y, bounds.max.y)
      );
      normal = (centre - point).normalized;
    }
  }
}

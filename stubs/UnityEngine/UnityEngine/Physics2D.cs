// Stand-in for UnityEngine.Physics2D: the scene queries, answered from the colliders' bounds (nothing is simulated).
namespace UnityEngine {
  /// <summary>The 2D scene queries, answered from the bounds of the active colliders.</summary>
  public static class Physics2D {
    /// <summary>The world's gravity (kept; bodies are not simulated).</summary>
    public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

    /// <summary>Whether raycasts hit trigger colliders.</summary>
    public static bool queriesHitTriggers = true;

    /// <summary>The active colliders whose bounds reach within radius of the point.</summary>
    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => OverlapCircleAll(point, radius, ~0);

    /// <summary>The active colliders on the given layers whose bounds reach within radius of the point.</summary>
    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) {
      var found = new System.Collections.Generic.List<Collider2D>();
      foreach (var c in Object.FindObjectsOfType<Collider2D>()) {
        if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0) continue;
        var b = c.bounds;
        var closest = new Vector2(Mathf.Clamp(point.x, b.min.x, b.max.x), Mathf.Clamp(point.y, b.min.y, b.max.y));
        if ((closest - point).sqrMagnitude <= radius * radius) found.Add(c);
      }
      return found.ToArray();
    }

    /// <summary>The nearest collider on the given layers whose bounds the ray meets within distance
    /// (one the ray starts in is hit at distance 0).</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
      var dir = direction.normalized;
      var best = default(RaycastHit2D);
      foreach (var c in Object.FindObjectsOfType<Collider2D>()) {
        if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0 || c.isTrigger && !queriesHitTriggers) continue;
        var b = c.bounds;
        float near = 0, far = distance;
        var normal = Vector2.zero;
        var missed = false;
        for (var axis = 0; axis < 2 && !missed; axis++) {
          float o = origin[axis], d = dir[axis], min = b.min[axis], max = b.max[axis];
          if (Mathf.Abs(d) < 1e-6f) {
            missed = o < min || o > max;
            continue;
          }
          float t1 = (min - o) / d, t2 = (max - o) / d;
          if (t1 > t2) (t1, t2) = (t2, t1);
          if (t1 > near) {
            near = t1;
            normal = axis == 0 ? new Vector2(-Mathf.Sign(d), 0) : new Vector2(0, -Mathf.Sign(d));
          }
          far = Mathf.Min(far, t2);
          missed = near > far;
        }
        if (missed || (best && best.distance <= near)) continue;
        best = new RaycastHit2D(c, origin + dir * near, normal, near);
      }
      return best;
    }

    /// <summary>The collider on the given layers (all but Ignore Raycast by default) whose bounds hold the point;
    /// of several, the one with the lowest z, as the engine answers.</summary>
    public static Collider2D OverlapPoint(Vector2 point, int layerMask = ~(1 << 2)) {
      Collider2D best = null;
      foreach (var c in Object.FindObjectsOfType<Collider2D>()) {
        if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0) continue;
        var b = c.bounds;
        if (point.x < b.min.x || point.x > b.max.x || point.y < b.min.y || point.y > b.max.y) continue;
        if (best == null || c.transform.position.z < best.transform.position.z) best = c;
      }
      return best;
    }
  }
}

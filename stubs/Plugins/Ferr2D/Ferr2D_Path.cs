// Stand-in for the Ferr2D plugin's path: the vertices of a line in the object's local space, and the Hermite curve
// through them.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour {
  public List<Vector2> pathVerts = new List<Vector2>();

  /// <summary>The point at <paramref name="percentage"/> (0..1) of the segment from vertex <paramref name="index"/>
  /// to the next one, on the cubic Hermite curve through the vertices: <paramref name="tension"/> 1 makes the
  /// tangents zero, <paramref name="bias"/> leans them towards the segment before (positive) or after (negative).
  /// A closed path wraps around at its ends; an open one repeats its end vertices.</summary>
  public static Vector2 HermiteGetPt(
    List<Vector2> points, int index, float percentage, bool closed, float tension, float bias
  ) {
    Vector2 at(int i) {
      var count = points.Count;
      if (closed) return points[(i % count + count) % count];
      return points[Mathf.Clamp(i, 0, count - 1)];
    }
    Vector2 p0 = at(index - 1), p1 = at(index), p2 = at(index + 1), p3 = at(index + 2);
    float t = percentage, t2 = t * t, t3 = t2 * t;
    var m1 = (p1 - p0) * ((1 + bias) * (1 - tension) / 2) + (p2 - p1) * ((1 - bias) * (1 - tension) / 2);
    var m2 = (p2 - p1) * ((1 + bias) * (1 - tension) / 2) + (p3 - p2) * ((1 - bias) * (1 - tension) / 2);
    return p1 * (2 * t3 - 3 * t2 + 1) + m1 * (t3 - 2 * t2 + t) + m2 * (t3 - t2) + p2 * (-2 * t3 + 3 * t2);
  }
}

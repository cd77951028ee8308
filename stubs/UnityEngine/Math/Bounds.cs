// Stand-in for UnityEngine.Bounds: an axis-aligned box.
using System;

namespace UnityEngine {
  [Serializable]
  public struct Bounds {
    public Vector3 center;
    public Vector3 extents;

    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

    public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
  }
}

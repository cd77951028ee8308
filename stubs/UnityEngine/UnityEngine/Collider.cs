// Stand-in for UnityEngine.Collider (3D): marks an object as hit by pointer and physics; nothing is simulated.
namespace UnityEngine {
  public class Collider : Component {
    /// <summary>How far along the ray (world units, direction of length one) it first meets the collider; infinity
    /// when it misses (a collider with no shape is never met).</summary>
    internal virtual float raycast(Vector3 origin, Vector3 direction) => float.PositiveInfinity;
  }
}

// Stand-in for UnityEngine.Collider (3D): marks an object as hit by pointer and physics; nothing is simulated.
namespace UnityEngine {
  public class Collider : Component { }
}

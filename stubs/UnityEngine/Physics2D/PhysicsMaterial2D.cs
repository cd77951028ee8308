// Stand-in for UnityEngine.PhysicsMaterial2D: the surface values a 2D collider is given.
namespace UnityEngine {
  public sealed class PhysicsMaterial2D : Object {
    public float bounciness { get; set; }
    public float friction { get; set; } = 0.4f;
  }
}

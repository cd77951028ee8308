// Stand-in for UnityEngine.HingeJoint2D: a joint the two bodies turn about; its speed is read from their
// angular velocities.
namespace UnityEngine {
  public class HingeJoint2D : Joint2D {
    /// <summary>Degrees per second the connected body turns relative to this object's body (a world-tied
    /// joint counts the world as still), as Box2D's revolute joint reports it.</summary>
    public float jointSpeed =>
      (connectedBody == null ? 0f : connectedBody.angularVelocity) - attachedRigidbody.angularVelocity;
  }
}

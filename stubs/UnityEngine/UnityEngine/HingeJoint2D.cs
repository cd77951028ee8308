// Stand-in for UnityEngine.HingeJoint2D: a joint the two bodies turn about, with a motor; nothing is simulated,
// its speed is read from their angular velocities.
namespace UnityEngine {
  public class HingeJoint2D : Joint2D {
    [SerializeField] bool _useMotor;
    [SerializeField] JointMotor2D _motor;

    public bool useMotor { get => _useMotor; set => _useMotor = value; }
    public JointMotor2D motor { get => _motor; set => _motor = value; }

    /// <summary>Degrees per second the connected body turns relative to this object's body (a world-tied
    /// joint counts the world as still), as Box2D's revolute joint reports it.</summary>
    public float jointSpeed =>
      (connectedBody == null ? 0f : connectedBody.angularVelocity) - attachedRigidbody.angularVelocity;

    /// <summary>Degrees the connected body is turned relative to this object's body (a world-tied joint counts the
    /// world as unturned); the joint's reference angle is zero.</summary>
    public float jointAngle =>
      Mathf.DeltaAngle(attachedRigidbody.rotation, connectedBody == null ? 0f : connectedBody.rotation);
  }
}

// Stand-in for UnityEngine.WheelJoint2D: a wheel turning on its body, with a motor; nothing is simulated, its
// speed is read from the two bodies' angular velocities.
namespace UnityEngine {
  public class WheelJoint2D : Joint2D {
    [SerializeField] bool _useMotor;
    [SerializeField] JointMotor2D _motor;

    public bool useMotor { get => _useMotor; set => _useMotor = value; }
    public JointMotor2D motor { get => _motor; set => _motor = value; }

    /// <summary>Degrees per second the connected body turns relative to this object's body.</summary>
    public float jointSpeed =>
      (connectedBody == null ? 0f : connectedBody.angularVelocity) - attachedRigidbody.angularVelocity;
  }
}

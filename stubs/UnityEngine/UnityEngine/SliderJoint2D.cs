// Stand-in for UnityEngine.SliderJoint2D: the connected body slides along a line through this object's body,
// with a motor; nothing is simulated.
namespace UnityEngine {
  public class SliderJoint2D : Joint2D {
    [SerializeField] bool _useMotor;
    [SerializeField] JointMotor2D _motor;
    [SerializeField] float _angle;

    public bool useMotor { get => _useMotor; set => _useMotor = value; }
    public JointMotor2D motor { get => _motor; set => _motor = value; }

    /// <summary>How far the connected body (the world origin when none) is along the slide line, at angle degrees
    /// from this body's x axis.</summary>
    public float jointTranslation {
      get {
        var other = connectedBody == null ? Vector3.zero : connectedBody.transform.position;
        var axis = transform.rotation * Quaternion.Euler(0, 0, _angle) * Vector3.right;
        return Vector3.Dot(other - transform.position, axis);
      }
    }
  }
}

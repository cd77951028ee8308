// Stand-in for UnityEngine.Joint2D: the base of the 2D joints, tying this object's body to another body
// (or, with none, to a fixed point in the world). Nothing is simulated.
namespace UnityEngine {
  [RequireComponent(typeof(Rigidbody2D))]
  public class Joint2D : Behaviour {
    [SerializeField] Rigidbody2D _connectedBody;

    /// <summary>The other body; null ties the joint to the world.</summary>
    public Rigidbody2D connectedBody { get => _connectedBody; set => _connectedBody = value; }
    public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
  }
}

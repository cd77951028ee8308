// Stand-ins for the 2D physics components: they hold the values set on them and simulate nothing.
// Impulses and forces change a body's velocity as the engine would; messages such as OnTriggerEnter2D
// are delivered with SendMessage.
using System;

namespace UnityEngine {
  public enum ForceMode2D { Force = 0, Impulse = 1 }
  public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }

  public class Rigidbody2D : Component {
    [SerializeField] float _mass = 1f;
    [SerializeField] float _inertia = 1f;
    public Vector2 velocity { get; set; }
    /// <summary>The body's place in the world: its object's position.</summary>
    public Vector2 position {
      get => transform.position;
      set => transform.position = new Vector3(value.x, value.y, transform.position.z);
    }
    /// <summary>Degrees per second.</summary>
    public float angularVelocity { get; set; }
    public float mass { get => _mass; set => _mass = value; }
    public float inertia { get => _inertia; set => _inertia = value; }
    /// <summary>How the drawn position is smoothed between physics steps (nothing is drawn here).</summary>
    public RigidbodyInterpolation2D interpolation { get; set; }
    /// <summary>Degrees about z: the turn of the body's transform.</summary>
    public float rotation {
      get => transform.eulerAngles.z;
      set => transform.rotation = Quaternion.Euler(0, 0, value);
    }
    [SerializeField] float _gravityScale = 1f;
    [SerializeField] bool _isKinematic, _freezeRotation;
    [SerializeField] Vector2 _centerOfMass;
    public float gravityScale { get => _gravityScale; set => _gravityScale = value; }
    public bool isKinematic { get => _isKinematic; set => _isKinematic = value; }
    public bool freezeRotation { get => _freezeRotation; set => _freezeRotation = value; }
    /// <summary>In the body's own space.</summary>
    public Vector2 centerOfMass { get => _centerOfMass; set => _centerOfMass = value; }

    public void MoveRotation(float angle) => rotation = angle;

    /// <summary>A force given in the body's own axes.</summary>
    public void AddRelativeForce(Vector2 relativeForce) => AddForce(transform.TransformDirection(relativeForce));
    /// <summary>A direction in the body's own axes, in the world's.</summary>
    public Vector2 GetRelativeVector(Vector2 relativeVector) => transform.TransformDirection(relativeVector);

    /// <summary>Whether a collider of this body touches (its bounds meet) an active collider of another body or of
    /// none on the given layers.</summary>
    public bool IsTouchingLayers(int layerMask) {
      foreach (var own in GetComponentsInChildren<Collider2D>()) {
        if (!own.enabled || own.attachedRigidbody != this) continue;
        foreach (var other in FindObjectsOfType<Collider2D>())
          if (other.enabled && other.attachedRigidbody != this && (layerMask & 1 << other.gameObject.layer) != 0
              && overlap(own.bounds, other.bounds)) return true;
      }
      return false;
    }

    static bool overlap(Bounds a, Bounds b) =>
      a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;

    public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
    /// <summary>
    /// Velocity changes at once here, even on a kinematic body; Unity applies forces in its next
    /// physics step and ignores them on kinematic bodies.
    /// </summary>
    public void AddForce(Vector2 force, ForceMode2D mode) =>
      velocity += force / _mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);

    public void AddTorque(float torque) => AddTorque(torque, ForceMode2D.Force);
    public void AddTorque(float torque, ForceMode2D mode) =>
      angularVelocity += torque / _inertia * Mathf.Rad2Deg * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);

    /// <summary>A force applied at a world point: it pushes the body and turns it about its position.</summary>
    public void AddForceAtPosition(Vector2 force, Vector2 position) {
      // The turn here is taken about the body's position, not about its centre of mass as in
      // Unity.
      var arm = position - (Vector2) transform.position;
      AddForce(force);
      AddTorque(arm.x * force.y - arm.y * force.x);
    }
  }

  public class Collider2D : Behaviour {
    [SerializeField] bool _isTrigger;
    [SerializeField] Vector2 _offset;
    public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }
    public Vector2 offset { get => _offset; set => _offset = value; }
    [SerializeField] PhysicsMaterial2D _sharedMaterial;
    public PhysicsMaterial2D sharedMaterial { get => _sharedMaterial; set => _sharedMaterial = value; }

    /// <summary>The body on this object or the nearest parent, as the engine attaches it.</summary>
    public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

    /// <summary>
    /// This box ignores the object's rotation, unlike Unity, whose bounds enclose the turned shape.
    /// </summary>
    public Bounds bounds => new Bounds(transform.TransformPoint(_offset), Vector3.Scale(localSize, transform.lossyScale));
    protected virtual Vector3 localSize => Vector3.zero;
  }

  public class BoxCollider2D : Collider2D {
    [SerializeField] Vector2 _size = Vector2.one;
    public Vector2 size { get => _size; set => _size = value; }
    protected override Vector3 localSize => _size;
  }

  public class CircleCollider2D : Collider2D {
    [SerializeField] float _radius = 0.5f;
    public float radius { get => _radius; set => _radius = value; }
    protected override Vector3 localSize => new Vector2(2 * _radius, 2 * _radius);
  }

  /// <summary>A contact between two colliders; gameObject, collider and rigidbody are the other side's.</summary>
  public class Collision2D {
    public Collision2D(Collider2D collider, Collider2D otherCollider) {
      this.collider = collider;
      this.otherCollider = otherCollider;
    }

    public Collider2D collider { get; }
    public Collider2D otherCollider { get; }
    public Rigidbody2D rigidbody => collider.attachedRigidbody;
    /// <summary>The other side's velocity less this side's (a side without a body stands still).</summary>
    public Vector2 relativeVelocity =>
      (rigidbody ? rigidbody.velocity : Vector2.zero)
      - (otherCollider.attachedRigidbody ? otherCollider.attachedRigidbody.velocity : Vector2.zero);
    public GameObject gameObject => collider.gameObject;
    public Transform transform => collider.transform;
    /// <summary>One contact, taken from the two colliders' bounds.</summary>
    public ContactPoint2D[] contacts => new[] { new ContactPoint2D(collider, otherCollider) };
  }
}

// Stand-ins for the 2D physics components: they hold the values set on them and simulate nothing.
// Impulses and forces change a body's velocity as the engine would; messages such as OnTriggerEnter2D
// are delivered with SendMessage.
using System;

namespace UnityEngine {
  public enum ForceMode2D { Force = 0, Impulse = 1 }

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
    /// <summary>Degrees about z: the turn of the body's transform.</summary>
    public float rotation {
      get => transform.eulerAngles.z;
      set => transform.rotation = Quaternion.Euler(0, 0, value);
    }

    public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
    public void AddForce(Vector2 force, ForceMode2D mode) =>
      velocity += force / _mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);

    public void AddTorque(float torque) => AddTorque(torque, ForceMode2D.Force);
    public void AddTorque(float torque, ForceMode2D mode) =>
      angularVelocity += torque / _inertia * Mathf.Rad2Deg * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);

    /// <summary>A force applied at a world point: it pushes the body and turns it about its position.</summary>
    public void AddForceAtPosition(Vector2 force, Vector2 position) {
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

    /// <summary>The body on this object or the nearest parent, as the engine attaches it.</summary>
    public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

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
    public GameObject gameObject => collider.gameObject;
    public Transform transform => collider.transform;
    /// <summary>One contact, taken from the two colliders' bounds.</summary>
    public ContactPoint2D[] contacts => new[] { new ContactPoint2D(collider, otherCollider) };
  }
}

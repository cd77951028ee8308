/*
 * Moves a cargo item under gravity inside a box defined in the parent's local space. Each frame
 * the position is kept as a world offset from the parent. It is converted to local space, clamped
 * to the box, converted back, and then fed into the next frame.
 */
using UnityEngine;

namespace Code.Cars {
  public class CarCargo : MonoBehaviour {

    const float EPS = 0.0001f;
    static readonly Vector2 acceleration = new Vector2(0, -9.8f);

    [SerializeField] Vector2 cargoSize = new Vector2(0.5f, 0.5f);
    float colBoxClampXfrom;
    float colBoxClampXto;
    float colBoxClampYfrom;
    float colBoxClampYto;
    Transform parent;
    [SerializeField] Rect collisionBox;
    Transform _transform;
    Vector2 velocity;
    Vector2 position;

    void Start() {
      parent = transform.parent;
      _transform = transform;

      // Each bound shrinks the box's half-extent by cargoSize. For example, x = 0, width = 4 and
      // cargoSize.x = 0.5 give a range of -1.5 to 1.5.
      colBoxClampXfrom = collisionBox.x - collisionBox.width/2 + cargoSize.x;
      colBoxClampXto = collisionBox.x + collisionBox.width/2 - cargoSize.x;
      colBoxClampYfrom = collisionBox.y - collisionBox.height/2 + cargoSize.y;
      colBoxClampYto = collisionBox.y + collisionBox.height/2 - cargoSize.y;
    }

    void Update() {
      var deltaTime = Time.deltaTime;

      velocity += acceleration * deltaTime;
      position += velocity * deltaTime;

      var parentWorldPos = parent.position;
      var localPos = parent.InverseTransformPoint(parentWorldPos + (Vector3) position);
      
      var clampedLocalPos = new Vector2(
        Mathf.Clamp(localPos.x, colBoxClampXfrom, colBoxClampXto),
        Mathf.Clamp(localPos.y, colBoxClampYfrom, colBoxClampYto)
      );

      var given = parent.TransformPoint(clampedLocalPos) - parentWorldPos;

      // If clamping pushed the cargo upward, it is resting on the floor. The whole velocity is
      // then zeroed so that gravity does not keep adding up.
      if (given.y > position.y + EPS)
        velocity = Vector2.zero;

      // Storing the clamped offset keeps the next frame's integration starting inside the box.
      position = given;

      _transform.localPosition = clampedLocalPos;
    }
  }
}

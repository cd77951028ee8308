/*
 * Moves any rigidbody root whose Body-layer collider enters this trigger to a target position, and
 * can also set a fixed velocity on it.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine;

namespace Assets.Code.Cars {
  class CarTeleport : MonoBehaviour, IMB_OnTriggerEnter2D {
    [SerializeField] private Transform target;
    [SerializeField] private UnityOptionVector2 setVelocityTo;

    public void OnTriggerEnter2D(Collider2D collision) {
      // Only colliders on the Body layer react, and colliders without an attached rigidbody are
      // skipped.
      if (collision.gameObject.layer == (int) unity_setting_handles.Layers.Body) {
        var body = collision.attachedRigidbody;
        if (!body) return;
        var root = body.gameObject;
        root.transform.position = target.position;
        // Runs only when a velocity is configured, and sets it on every Rigidbody2D under the
        // root, not only on the one that entered.
        foreach (var velocity in setVelocityTo.value) {
          foreach (var rigidbody in root.GetComponentsInChildren<Rigidbody2D>()) rigidbody.velocity = velocity;
        }
      }
    }
  }
}

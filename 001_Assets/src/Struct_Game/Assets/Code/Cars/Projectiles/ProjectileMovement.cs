/*
 * Keeps a projectile's image turned along its rigidbody velocity; a rotation from
 * changeImageRotation lasts only until the next Update.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Projectiles {
  public class ProjectileMovement : MonoBehaviour, IMB_Update {
    [SerializeField] Transform projectileImage;
    public Rigidbody2D body;

    public void Update() {
      var velocity = body.velocity;

      // The extra -90° about Y makes the image's local x axis, not z, point along the velocity.
      projectileImage.rotation = Quaternion.LookRotation(velocity) * Quaternion.Euler(0, -90, 0);
    }

    public void changeImageRotation(Quaternion rotation) {
      projectileImage.rotation = rotation;
    }
  }
}

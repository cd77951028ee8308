/*
 * Cannon attack: attack runs the base step, then a coroutine on this component waits _delay,
 * replays a muzzle particle effect, plays the shooting sound and fires projectileCount physics
 * projectiles from shotPosition, projectileShootingRate seconds apart. Each shot pushes the car
 * back along the muzzle axis and launches a new projectile forward along it.
 */
using System.Collections;
using static Assets.Code.Screens.PlayScreen;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using AudioSettings = Assets.modules.module_sounds.AudioSettings;

namespace Assets.Code.Cars.Projectiles {
  public class CarProjectileBinding : BasicAttack {
    [NotNull] public ProjectileMovement projectilePrefab;
    [SerializeField, NotNull, FormerlySerializedAs("shotPosition")]
    Transform _shotPosition;
    [SerializeField]
    Duration _delay;
    public float pushBackForce = 10f;
    public float fireForce = 30f;
    
    public float projectileShootingRate = 0.4f;
    public int projectileCount = 1;
    [SerializeField, NotNull, FormerlySerializedAs("particles")]
    protected ParticleSystem _particlesPrefab;
    public ParticleSystem particlesPrefab => _particlesPrefab;

    public bool inheritCarVelocity;
    
    /// <summary>
    /// Cloned on the first shot rather than in the constructor, so the serialized prefab and shot
    /// position are read when the lambda runs; the same instance is reused for every later attack.
    /// </summary>
    readonly LazyVal<ParticleSystem> particlesLazy;

    public CarProjectileBinding() {
      particlesLazy = F.lazy(() => {
        var p = _particlesPrefab.clone(null, null, shotPosition.transform);
        p.transform.position = this.shotPosition.position;
        p.gameObject.SetActive(false);
        return p;
      });
    }

    public override void attack(BaseCar car, EnableMovementControls enableMovementControlsFn) {
      base.attack(car, enableMovementControlsFn);
      StartCoroutine(fireCannon(car, shotPosition));
    }

    IEnumerator fireCannon(BaseCar car, Transform attackPosition) {
      yield return new WaitForSeconds(_delay.seconds);
      var particles = particlesLazy.strict;
      particles.gameObject.SetActive(true);
      particles.time = 0;
      particles.Play();
      var waitForSeconds = new WaitForSeconds(projectileShootingRate);
      foreach (var sound in shootingSound.value) {
        if (AudioSettings.soundsEnabled.value) sound.play();
      }
      // With 3 projectiles and a 0.4 s rate, shots leave at 0, 0.4 and 0.8 s after the delay; a
      // wait also follows the last shot.
      for (var i = 0; i < projectileCount; i++) {
        shootProjectile(car, attackPosition);
        yield return waitForSeconds;
      }
    }

    void shootProjectile(BaseCar car, Transform attackPosition) {
      // The muzzle's right axis is the firing direction, read on each shot so it follows the car's
      // current rotation.
      var pos = attackPosition.right;
      car.body.AddForce(-pos * pushBackForce, ForceMode2D.Impulse);

      var p = Instantiate(projectilePrefab);
      p.transform.position = attackPosition.position;
      p.changeImageRotation(attackPosition.rotation);

      // Velocity is copied before the impulse, so the fire force adds on top of the car's motion.
      if (inheritCarVelocity) {
        p.body.velocity = car.body.velocity;
      }
      
      p.body.AddForce(pos * fireForce, ForceMode2D.Impulse);
    }

    public Transform shotPosition => _shotPosition;
  }
}

/*
 * Homing attack: fire runs the shared base step, then after _delay plays the shooting sound when
 * sounds are on, replays the reused muzzle effect and spawns one seeking projectile at
 * shotPosition. The target, either a Target object or a Vector3, goes unchanged to
 * SeekingProjectileMovement.Init, which steers the projectile. The cooldown is the serialized
 * _cooldown.
 */
using static Assets.Code.Screens.PlayScreen;
using Assets.Code.Transformers;
using Assets.modules.module_sounds;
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
  public class CarSeekingProjectileBinding : AttackBaseBinding {
    [NotNull] public SoundInfoOption shootingSound;
    [NotNull] public Transform shotPosition;
    [NotNull, FormerlySerializedAs("particles")] public ParticleSystem particlesPrefab;

    [NotNull] public SeekingProjectileMovement projectilePrefab;
    [SerializeField] float _cooldown;
    [SerializeField] Duration _delay;

    /// <summary>
    /// Cloned lazily on the first shot and reused afterwards.
    /// </summary>
    readonly LazyVal<ParticleSystem> particlesLazy;

    public CarSeekingProjectileBinding() {
      particlesLazy = F.lazy(() => {
        var p = particlesPrefab.clone(null, null, shotPosition.transform);
        p.transform.position = this.shotPosition.position;
        p.gameObject.SetActive(false);
        return p;
      });
    }

    public void fire(Either<Target, Vector3> target, EnableMovementControls enableMovementControlsFn) {
      attackBase(enableMovementControlsFn);
      ASync.WithDelay(_delay, () => {
        if (AudioSettings.soundsEnabled.value) {
          foreach (var sound in shootingSound.value) {
            sound.play();
          }
        }
        var particles = particlesLazy.strict;
        particles.gameObject.SetActive(true);
        particles.time = 0;
        particles.Play();

        var startPos = shotPosition.position;
        var projectile = Instantiate(projectilePrefab, startPos, Quaternion.identity);
        var projectileInit = new SeekingProjectileMovement.Init(projectile, target, startPos);
        // On hit, Dispose detaches the per-frame steering and stops the self-destroy timer; the
        // check skips Destroy when Unity has already destroyed the projectile.
        projectileInit.onHit += () => {
          projectileInit.Dispose();
          if (projectile) Destroy(projectile.gameObject);
        };
      });
    }

    public override Either<BasicAttack, CarSeekingProjectileBinding> asSubType() => this;
    public override float attackCooldown => _cooldown;
  }
}

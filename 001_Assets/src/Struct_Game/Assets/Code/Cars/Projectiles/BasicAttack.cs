/*
 * Attack whose attack method only runs the shared base step; fireCooldown, defaulting to one, is
 * what attackCooldown reports, and subclasses override attack to add the actual shot.
 */
using static Assets.Code.Screens.PlayScreen;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Cars.Projectiles {
  public abstract class BasicAttack : AttackBaseBinding {
    [System.Serializable]
    public class ShootingSound : UnityOption<SoundInfo> {}
    
    [NotNull]
    public ShootingSound shootingSound;

    public float fireCooldown = 1;
    public virtual void attack(BaseCar car, EnableMovementControls enableMovementControlsFn) => attackBase(enableMovementControlsFn);
    /// <summary>
    /// Implicitly wraps this as the left side of the Either.
    /// </summary>
    public override Either<BasicAttack, CarSeekingProjectileBinding> asSubType() => this;
    public override float attackCooldown => fireCooldown;
  }
}

/*
 * Base for car attacks: subclasses report their concrete kind through asSubType and their
 * cooldown, and call attackBase when attacking, which fires the configured code events and may
 * lock movement for a while.
 */
using static Assets.Code.Screens.PlayScreen;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Cars.Projectiles {
  public abstract class AttackBaseBinding: MonoBehaviour {
    [SerializeField, NotNull, CreateDerived, FormerlySerializedAs("onShootCodeEvent")]
    CodeEvent[] _onAttack = CodeEvent.empty;

    [UnityEngine.SerializeField]
    UnityOptionDuration _disableMovementWhileAttacking;

    public abstract Either<BasicAttack, CarSeekingProjectileBinding> asSubType();
    public abstract float attackCooldown { get; }

    protected void attackBase(EnableMovementControls enableMovementControlsFn) {
      _onAttack.invoke();
      // Runs zero or one times: with no duration set, controls are left alone; otherwise they stay
      // off until the delayed call turns them back on.
      foreach (var duration in _disableMovementWhileAttacking.value) {
        enableMovementControlsFn(false);
        ASync.WithDelay(duration, () => enableMovementControlsFn(true));
      }
    }

    public CodeEvent[] onAttack => _onAttack;
  }
}

/*
 * Places a temporary turret that tracks enemies entering its range collider and fires projectiles
 * at a rate set by its upgrade level. On placement, the range, lifetime and fire rate come from
 * the current turret level. At the end of its lifetime the turret plays a scale tween and is then
 * destroyed. The nested PlacedTurret holds the targeting state and subscribes to C# events that
 * the Unity message methods raise.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.Components.Forwarders;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class Turret : Block, IMB_Update, IMB_OnTriggerEnter2D, IMB_OnTriggerExit2D {
    [SerializeField, NotNull] Transform rotationParent;
    [SerializeField, CreateDerived] CodeEvent[] onShotEvt;
    [SerializeField, NotNull] GameObject projectile;
    [SerializeField, NotNull] CircleCollider2D rangeCollider;
    [SerializeField, NotNull] Transform shootPosition;
    [SerializeField, NotNull] DOTweenAnimation resetPosition;
    [SerializeField, NotNull] DOTweenAnimation endScaleTween;

    protected override void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradables.MinecraftUpgradeModels models) {
      base.invokeOnPlaced(gridManager, models);
      var turretModel = models.consumables.turret.a;
    
      rangeCollider.radius = turretModel.currentLevel.value.data.range;
    
      // Destroys the turret after the level's duration plus the end tween's length, so the tween
      // started at the duration mark has time to finish.
      Destroy(gameObject, turretModel.currentLevel.value.data.duration.seconds + endScaleTween.duration);
      ASync.WithDelay(turretModel.currentLevel.value.data.duration, 
        () => endScaleTween.DOPlay(), this);
      
      // Not stored; it stays reachable through the event handlers it adds to this turret.
      new PlacedTurret(this, turretModel.currentLevel.value.data.fireRate);
    }
    
    class PlacedTurret {
      readonly Turret backing;
      readonly float fireRate;
      
      /// <summary>
      /// All enemies currently in range; the first one added while the set is empty becomes the
      /// current target.
      /// </summary>
      readonly HashSet<Transform> _targetList = new HashSet<Transform>();
      Option<Transform> _target = F.none<Transform>();

      IDisposable _shootTracker = F.emptyDisposable;

      public PlacedTurret(Turret backing, float fireRate) {
        this.backing = backing;
        this.fireRate = fireRate;

        backing.onUpdate += update;
        backing.onDisable += stopShootCoroutine;

        backing.onTriggerEnter2D += collision => {
          var creature = collision.GetComponentInParent<Creature>();
          if (!creature || !creature.gameObject.CompareTag(unity_setting_handles.Tags.Enemy)) return;
          
          addTarget(creature.bodyTransform);
          // Drops the creature from the targets when it is disabled while in range; the
          // subscription ends with the turret's GameObject.
          creature.gameObject.EnsureComponent<OnDisableForwarder>()
                  .onEvent.subscribe(backing.gameObject.asDisposableTracker(), 
                    _ => removeTarget(creature.bodyTransform));
        };
        backing.onTriggerExit2D += collision => {
          var creature = collision.GetComponentInParent<Creature>();
          if (!creature || !creature.gameObject.CompareTag(unity_setting_handles.Tags.Enemy)) return;
          
          removeTarget(creature.bodyTransform);
        };
      }
      
      void update() {
        foreach (var target in _target) {
          backing.lookAt(target.position);
        }
      }

      void addTarget(Transform target) {
        var wasEmpty = _targetList.isEmpty();
        _targetList.Add(target);
        if (wasEmpty) setTarget(target);
      }

      void removeTarget(Transform target) {
        _targetList.Remove(target);

        // HashSet order is unspecified, so the next target is any remaining one, and the shoot
        // timer restarts even if the removed target was not the current one.
        if (_targetList.headOption().valueOut(out var newTarget)) setTarget(newTarget);
        else {
          _target = F.none<Transform>();
          stopShootCoroutine();
          backing.resetPosition.DORestart(true);
        }
      }

      void setTarget(Transform target) {
        backing.lookAt(target.position);
        stopShootCoroutine();

        _target = F.some(target);
        // Fires every 1/fireRate seconds, so fireRate 2 gives a shot each 0.5 seconds. The old
        // timer was disposed just above, so two timers never run together.
        _shootTracker = ASync.EveryXSeconds(1 / fireRate, backing, () => {
          backing.shoot();
          return true;
        });
      }
      
      void stopShootCoroutine() => _shootTracker.Dispose();
    }
    
    #region Updates

    event Action onUpdate;
    public void Update() => onUpdate?.Invoke();

    event Action onDisable;
    public override void OnDisable() {
      onDisable?.Invoke();
      base.OnDisable();
    }
    
    event Act<Collider2D> onTriggerEnter2D;
    event Act<Collider2D> onTriggerExit2D;

    public void OnTriggerEnter2D(Collider2D collision) => onTriggerEnter2D?.Invoke(collision);
    public void OnTriggerExit2D(Collider2D collision) => onTriggerExit2D?.Invoke(collision);
    #endregion

    void lookAt(Vector3 pos) {
      // diff points from the target to the pivot. For a target straight right, diff is (-1,0) and
      // the angle is 180, so flipX becomes 0 and the angle becomes 0. For a target straight left,
      // the angle is 0, flipX stays 180 and the angle stays 0, so the Y flip mirrors the sprite to
      // face left.
      var diff = rotationParent.position - pos;
          
      var angle = Mathf.Atan2(diff.y, diff.x) * 180 / Mathf.PI;
      int flipX = 180;
      if (angle <= -90f || angle >= 90f) flipX = 0;

      angle = angle >= -90f && angle <= 90f ? angle * -1f : angle - 180f;

      var spriteRotation = Quaternion.Euler(
        0,
        flipX,
        angle
      );
      rotationParent.rotation = spriteRotation;
    }

    void shoot() {
      // This is Unity's destroyed-object check, because the repeating timer can still call shoot
      // after the turret is destroyed.
      if (!this) return;
      Instantiate(projectile, shootPosition.position, rotationParent.rotation);
      onShotEvt?.invoke();
    }
  }
}

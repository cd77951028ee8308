/*
 * Moves a projectile toward a target each frame until it hits or a timer runs out. The component
 * only raises onUpdate from Update; an Init object subscribes to it, steers and moves the
 * transform, and starts a timer that calls the same hit path after selfDestroyDelay. Hit raises
 * Init.onHit, then the configured code events; Dispose detaches the steering and stops the timer.
 */
using System;
using Assets.Code.Transformers;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using Coroutine = com.beltelor.TLPLib.Concurrent.Coroutine;

namespace Assets.Code.Cars.Projectiles {
  public class SeekingProjectileMovement : MonoBehaviour, IMB_Update {
    [SerializeField] float selfDestroyDelay = 1f;
    [SerializeField, NotNull] Transform projectileImage;
    [SerializeField] int speed;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] onHitCodeEvent = CodeEvent.empty;

    event Action onUpdate;

    public void Update() {
      onUpdate?.Invoke();
    }

    public class Init : IDisposable {
      public event Action onHit;
      private readonly SeekingProjectileMovement backing;
      private readonly Either<Target, Vector3> target;
      private Vector3 lastFramePos;
      private readonly Coroutine selfDestroyCor;

      public Init(SeekingProjectileMovement backing, Either<Target, Vector3> target, Vector3 startPos) {
        this.backing = backing;
        this.target = target;
        backing.transform.position = startPos;
        backing.onUpdate += update;
        lastFramePos = Vector3.zero;
        selfDestroyCor = ASync.WithDelay(backing.selfDestroyDelay, hit, backing);
      }

      void update() {
        Vector3 diff;
        if (target.isLeft) {
          var targetV = target.__unsafeGetLeft;
          // A destroyed target makes the projectile keep going along its last frame's step.
          diff = targetV ?
            targetV.transform.position - backing.transform.position :
            backing.transform.position - lastFramePos;
        }
        else {
          // A Vector3 target is used as a fixed direction, not a position.
          diff = target.__unsafeGetRight;
        }
        var tempNormDiff = diff.normalized;
        
        // Step length for this frame, e.g. speed 10 and a 0.02 s frame give 0.2 units.
        var normDiff = tempNormDiff * backing.speed * Time.deltaTime;
        backing.projectileImage.rotation = Quaternion.LookRotation(normDiff) * Quaternion.Euler(0, -90, 0);
        
        // Hits when the remaining distance is shorter than this frame's step; a Vector3 target
        // never hits this way, only by the timer.
        if (diff.sqrMagnitude < normDiff.sqrMagnitude && target.isLeft) {
          var t = target.__unsafeGetLeft;
          if (t && t.gameObject.activeInHierarchy) t.hit(1);
          hit();
        }

        lastFramePos = backing.transform.position;
        backing.transform.Translate(normDiff);
      }

      void hit() {
        onHit?.Invoke();
        backing.onHitCodeEvent.invoke();
      }
      
      public void Dispose() {
        backing.onUpdate -= update;
        selfDestroyCor.stop();
      }
    }
  }
}

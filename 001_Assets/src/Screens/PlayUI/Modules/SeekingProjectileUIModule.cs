/*
 * Wires a seeking-projectile fire button during play. The MonoBehaviour only holds inspector
 * references; Init reads them and builds a target tracker over the car's target-area body, a
 * FireCooldown drawn on the cooldown image, and a PlayUIButton bound to the on-screen button and
 * the Y player action. Each press that the cooldown allows fires either at the nearest enemy or
 * along a fallback direction. Everything Init creates hangs off one tracker, so disposing the Init
 * releases it all.
 */
using System;
using Assets.Code.Cars.Projectiles;
using Assets.Code.Transformers;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI.Modules {
  /// <summary>
  /// The fire button of seeking projectiles: a shot flies at the closest enemy in the car's target area, or straight
  /// ahead when there is none; then the button fills up again over the cooldown.
  /// </summary>
  public class SeekingProjectileUIModule : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder _fireButton;
    [SerializeField, NotNull] GameObject _fireButtonVisuals;
    [SerializeField, NotNull] Image _cooldownImage;

    /// <summary>
    /// Must be disposed when the play UI goes away, or its subscriptions and the per-frame cooldown
    /// image update stay alive.
    /// </summary>
    public class Init : IDisposable {
      readonly DisposableTracker tracker = new DisposableTracker();
      public readonly GameObject fireButtonVisuals;

      public Init(
        SeekingProjectileUIModule backing, CarSeekingProjectileBinding projectileBinding,
        StandardPlayUIBase.StandardPlayUIBaseParameters parameters, Camera mainCamera,
        Val<bool> actionsActive, Val<bool> canShoot, Transform nonSeekingDirection, Rigidbody2D colliderTargetArea,
        BaseCar car, PlayScreen.EnableMovementControls enableMovementControlsFn
      ) {
        fireButtonVisuals = backing._fireButtonVisuals;
        // Targets come from colliderTargetArea, filtered by the Enemy tag, and live as long as the
        // tracker.
        var targets = new TargetAreaCollider<Target>(tracker, colliderTargetArea, Tags.Enemy);
        var cooldown = new FireCooldown(backing, backing._cooldownImage, tracker);

        // The button is live only while actions are active and canShoot holds; the Y player action
        // triggers it as well as the on-screen button.
        var fire = new PlayUI.PlayUIButton(
          backing, new[] { backing._fireButton.gameObject }, new[] { InputController.playerActions.y },
          isActive: () => actionsActive.value && canShoot.value
        );
        // Fires on press down; when tryShoot reports the cooldown still running the press is
        // dropped, so at most one shot starts per cooldown.
        fire.onDown.subscribe(tracker, _ => {
          if (!cooldown.tryShoot(projectileBinding.attackCooldown)) return;
          // Left holds the target closest to the car body's position; when there is none, Right
          // holds nonSeekingDirection's right vector, the straight-ahead direction of the shot.
          projectileBinding.fire(
            targets.closestTarget(car.body.position).fold(
              () => Either<Target, Vector3>.Right(nonSeekingDirection.right), Either<Target, Vector3>.Left
            ),
            enableMovementControlsFn
          );
        });
      }

      public void Dispose() => tracker.Dispose();
    }
  }
}

/*
 * Tank fire button. findCarProjectileBinding locates the car's projectile binding or returns an
 * error text; Init then builds a FireCooldown on the cooldown image and a PlayUIButton bound to
 * the button and the X player action. Each press down that the cooldown allows makes the binding
 * attack with the parameters' car. Init's subscriptions all live in one tracker, released by
 * Dispose.
 */
using System;
using Assets.Code.Cars.Projectiles;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI.Modules {
  /// <summary>The tank's fire button: it shoots the car's projectiles, then fills up again over the cooldown.</summary>
  public class TankPlayUIModule : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder _fireButton;
    [SerializeField, NotNull] Image _cooldownImage;

    public UIClickForwarder fireButton => _fireButton;

    /// <summary>The car's projectile binding, on the car or on its sprites.</summary>
    public Either<string, CarProjectileBinding> findCarProjectileBinding(BaseCar car, Option<CarSprites> sprites) {
      // The car's own children are searched first; the sprites are searched only when that finds
      // nothing, so a binding on the car wins.
      var binding = F.opt(car.GetComponentInChildren<CarProjectileBinding>());
      foreach (var s in sprites) if (binding.isNone) binding = F.opt(s.GetComponentInChildren<CarProjectileBinding>());
      // Left carries a message naming the car and this module for the caller to report; Right
      // carries the binding that was found.
      return binding.fold(
        () => Either<string, CarProjectileBinding>.Left(
          $"{nameof(CarProjectileBinding)} not found on car {car} or its sprites, needed by {this}"
        ),
        Either<string, CarProjectileBinding>.Right
      );
    }

    public class Init : IDisposable {
      readonly DisposableTracker tracker = new DisposableTracker();

      public Init(
        TankPlayUIModule backing, StandardPlayUIBase.StandardPlayUIBaseParameters parameters,
        CarProjectileBinding projectileBinding, Val<bool> actionsActive,
        PlayScreen.EnableMovementControls enableMovementControlsFn
      ) {
        var cooldown = new FireCooldown(backing, backing._cooldownImage, tracker);

        var fire = new PlayUI.PlayUIButton(
          backing, new[] { backing._fireButton.gameObject }, new[] { InputController.playerActions.x },
          isActive: () => actionsActive.value
        );
        // A press during cooldown does nothing; otherwise the cooldown restarts for the binding's
        // attackCooldown seconds and the attack follows.
        fire.onDown.subscribe(tracker, _ => {
          if (!cooldown.tryShoot(projectileBinding.attackCooldown)) return;
          projectileBinding.attack(parameters.car, enableMovementControlsFn);
        });
      }

      public void Dispose() => tracker.Dispose();
    }
  }
}

/*
 * Adds a player-steered cannon to the tank play UI. Init instantiates a dual-button module and
 * stores its output as the current tilt. A FixedUpdate handler on the backing component turns that
 * tilt into an accumulated, clamped rotation of the player car's cannon. The rotation limits come
 * from the cannon binding when the player car has one, and otherwise from the serialized fields.
 */
using Assets.Code.Screens.PlayUI.Modules;
using DG.Tweening;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.dispose;
using UnityEngine;
using JetBrains.Annotations;
using Log = com.beltelor.TLPLib.Logger.Log;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Code.Screens.PlayUI {
  public class TankCannonTiltPlayUI : TankPlayUI, IMB_FixedUpdate {
    [SerializeField] private float cannonTiltSpeed;
    [SerializeField] private float minRotateBy;
    [SerializeField] private float maxRotateBy;
    [SerializeField, NotNull] private DualButtonModule tiltCannon;
    /// <summary>
    /// Forwards Unity's FixedUpdate to the Init that subscribed, which lets that plain object run
    /// physics-step code.
    /// </summary>
    private event System.Action onFixedUpdate;
    public void FixedUpdate() => onFixedUpdate?.Invoke();
    public class Init : TankPlayUI.Init {
      private readonly TankCannonTiltPlayUI backing;
      private readonly float _minRotate, _maxRotate;
      private float cannonTilt;
      private readonly Option<TankCannonBinding> cannonBindingOpt;
      /// <summary>
      /// Accumulated cannon angle in degrees around the z axis, kept within _minRotate and
      /// _maxRotate.
      /// </summary>
      private float rotatedBy;

      public Init(
        TankCannonTiltPlayUI backing,
        StandardPlayUI.StandardPlayUIParameters parameters,
        Assets.Code.Cars.Projectiles.CarProjectileBinding projectileBinding,
        PlayScreen.EnableMovementControls enableMovementControlsFn
      ) : base(backing, parameters, projectileBinding, enableMovementControlsFn) {
        this.backing = backing;

        backing.onFixedUpdate += onFixedUpdate;

        // Registered with the tracker so that disposing it removes the handler from the component.
        tracker.track(new Subscription(() => {
          if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
          backing.onFixedUpdate -= onFixedUpdate;
        }));

        var bc = parameters.car;

        // Empty when the car is not a player car or its sprites hold no TankCannonBinding; in that
        // case the fixed update does nothing and the serialized limits stay.
        cannonBindingOpt = bc.maybePlayerCar
          .flatMap((BaseCar.PlayerCar pCar) => pCar.sprites.GetComponentInChildrenOption<TankCannonBinding>());

        _minRotate = backing.minRotateBy;
        _maxRotate = backing.maxRotateBy;
        foreach(var tcb in cannonBindingOpt) {
          tcb.cannonTargetGraphics.SetActive(true);
          _minRotate = tcb.minRotateBy;
          _maxRotate = tcb.maxRotateBy;
        }

        var dualButtonModuleBacking = Object.Instantiate(backing.tiltCannon, uiPositionTransform);
        var dualButtonModuleInit = new DualButtonModule.Init(
          dualButtonModuleBacking,
          dualButtonModuleBacking,
          new[] { InputController.playerActions.left, InputController.playerActions.leftTrigger },
          new[] { InputController.playerActions.right, InputController.playerActions.rightTrigger },
          () => tiltActive.value
        );

        dualButtonModuleInit.outputRx.subscribe(backing.gameObject, a => cannonTilt = a);

        ControllerUIHelpers.enableImages(backing.gameObject, parameters.baseParameters.tiltEnabled, dualButtonModuleBacking.controllerTiltImages);
        // Go keeps only a, because rightTrigger now tilts the cannon right through the dual-button
        // module.
        go.actions = new[] { InputController.playerActions.a };
      }

      private void onFixedUpdate() {
        foreach(var tcb in cannonBindingOpt) {
          // Example: speed 90, tilt 1 and a 0.02 s step give 1.8 degrees for this step; a tilt of
          // 0 leaves the angle unchanged.
          float cannonTiltDegrees = backing.cannonTiltSpeed * cannonTilt * Time.fixedDeltaTime;
          rotatedBy = Mathf.Clamp(rotatedBy + cannonTiltDegrees, _minRotate, _maxRotate); 
          // The accumulated angle replaces the cannon's local rotation outright instead of adding
          // to it.
          tcb.cannon.localRotation = Quaternion.Euler(Vector3.forward * rotatedBy);
        }
      }
    }
  }
}

/*
 * Play UI for cars that fire seeking projectiles. It adds a seeking projectile module on top of
 * the standard play UI. Init passes its constructor inputs, plus the actionsActive value inherited
 * from the base, into the module's own Init.
 */
using Assets.Code.Cars;
using Assets.Code.Cars.Projectiles;
using Assets.Code.Screens.PlayUI.Modules;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class SeekingProjectilePlayUI : StandardPlayUI {
    [SerializeField, NotNull] SeekingProjectileUIModule seekingProjectileUiModule;

    public class Init : StandardPlayUI.Init {
      public Init(
        SeekingProjectilePlayUI backing,
        CarSeekingProjectileBinding carSeekingProjectileBinding,
        StandardPlayUIParameters parameters,
        Camera mainCamera, Val<bool> canShoot,
        Transform nonSeekingDirection,
        Rigidbody2D collidertargetArea,
        BaseCar car,
        PlayScreen.EnableMovementControls enableMovementControlsFn
      ) : base(backing, parameters) {
        // Tracking the module init makes it live and be disposed together with this play UI.
        tracker.track(new SeekingProjectileUIModule.Init(
          backing.seekingProjectileUiModule, carSeekingProjectileBinding, parameters,
          mainCamera, actionsActive, canShoot, nonSeekingDirection, collidertargetArea, car,
          enableMovementControlsFn
        ));
      }
    }
  }
}

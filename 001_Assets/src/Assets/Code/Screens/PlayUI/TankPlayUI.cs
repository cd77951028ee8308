/*
 * Tank variant of the standard play UI. Its Init builds the standard controls, then creates the
 * serialized tank module with the shared parameters, the projectile binding and actionsActive, and
 * hands that module to the tracker.
 */
using Assets.Code.Screens.PlayUI.Modules;
using UnityEngine;
using JetBrains.Annotations;

namespace Assets.Code.Screens.PlayUI {
  public class TankPlayUI : StandardPlayUI {
    [SerializeField, NotNull] private TankPlayUIModule _tankPlayUiModule;
    public TankPlayUIModule tankPlayUiModule => _tankPlayUiModule;

    public class Init : StandardPlayUI.Init {
      public Init(
        TankPlayUI backing,
        StandardPlayUIParameters parameters,
        Assets.Code.Cars.Projectiles.CarProjectileBinding projectileBinding,
        PlayScreen.EnableMovementControls enableMovementControlsFn
      ) : base(backing, parameters) {
        tracker.track(new TankPlayUIModule.Init(
          backing._tankPlayUiModule, parameters.baseParameters, projectileBinding, actionsActive, enableMovementControlsFn
        ));
      }
    }
  }
}

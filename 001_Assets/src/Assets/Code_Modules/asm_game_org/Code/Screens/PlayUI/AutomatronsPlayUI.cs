/*
 * Adds only the automatron module to the standard play HUD, with no tank module and no fire-button
 * toggling. The transform action here is mapped to the controller X action rather than Y. The
 * module is tracked, so it is disposed along with the rest of the HUD.
 */
using Assets.Code.Cars.Projectiles;
using Assets.Code.Screens.PlayUI.Modules;
using com.beltelor.LORVARELGame.Components.Controller;
using Assets.Code.Transformers;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class AutomatronsPlayUI : StandardPlayUI {

    [SerializeField, NotNull]
    private AutomatronPlayUIModule automatronPlayUiModule;

    public class Init : StandardPlayUI.Init {
      public Init(
        AutomatronsPlayUI backing,

        // dependency
        TransformingModule transformingModule,
        CarSeekingProjectileBinding carSeekingProjectileBinding,

        // dependency
        StandardPlayUIParameters parameters,
        Camera mainCamera,
        PlayScreen.EnableMovementControls enableMovementControlsFn
      ) : base(backing, parameters) {

        tracker.track(new AutomatronPlayUIModule.Init(
          backing.automatronPlayUiModule,
          transformingModule,
          carSeekingProjectileBinding,
          parameters,
          mainCamera,

          actionsActive,
          InputController.playerActions.x,
          enableMovementControlsFn
        ));
      }
    }
  }
}

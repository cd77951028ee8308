/*
 * Adds the automatron and tank modules to the standard play HUD, and both share its actions-active
 * state and movement-control callback. The automatron module uses the controller Y action. While
 * the car is transformed, the tank fire button is hidden, and it shows again when the car
 * transforms back.
 */
using Assets.Code.Cars.Projectiles;
using Assets.Code.Screens.PlayUI.Modules;
using com.beltelor.LORVARELGame.Components.Controller;
using Assets.Code.Transformers;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class AutomatronTankPlayUI : StandardPlayUI {

    [SerializeField, NotNull]
    private TankPlayUIModule _tankPlayUiModule;
    public TankPlayUIModule tankPlayUiModule => _tankPlayUiModule;

    [SerializeField, NotNull]
    private AutomatronPlayUIModule _automatronPlayUiModule;
    public AutomatronPlayUIModule automatronPlayUiModule => _automatronPlayUiModule;

    public class Init : StandardPlayUI.Init {
      public Init(
        AutomatronTankPlayUI backing,

        // dependency
        TransformingModule transformingModule,
        CarSeekingProjectileBinding carSeekingProjectileBinding,
        
        // dependency
        StandardPlayUIParameters parameters,
        CarProjectileBinding projectile,
        Camera mainCamera,
        PlayScreen.EnableMovementControls enableMovementControlsFn
      ) : base(backing, parameters) {
        // Kept in a local rather than tracked inline, because its transformed stream is subscribed
        // below.
        var automatronInit = new AutomatronPlayUIModule.Init(
          backing._automatronPlayUiModule,
          transformingModule,
          carSeekingProjectileBinding,
          parameters,
          mainCamera,

          actionsActive,
          InputController.playerActions.y,
          enableMovementControlsFn
        );
        tracker.track(automatronInit);
        tracker.track(
          new TankPlayUIModule.Init(
            backing._tankPlayUiModule,
            parameters,
            projectile,
            actionsActive,
            enableMovementControlsFn
          )
        );


        // Subscribed through tracker, so the toggling ends when the Init's tracked resources are
        // disposed.
        automatronInit.transformed.subscribe(tracker,
          isTransformed => {
            backing._tankPlayUiModule.fireButton.gameObject.SetActive(!isTransformed);

          });

      }
    }
  }
}

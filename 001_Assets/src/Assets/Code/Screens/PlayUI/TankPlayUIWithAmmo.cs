/*
 * Tank play UI with an ammo bar and an airstrike that unlocks once collected ammo reaches maxAmmo.
 * Init mirrors the ammo count into the bar and into the airstrike image colour. The airstrike
 * button resets the count to zero and spawns the airstrike prefab at the car.
 */
using Assets.modules.legacy_block_bar;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public class TankPlayUIWithAmmo : TankPlayUI {
    [SerializeField] uint maxAmmo = 5;
    [SerializeField, NotNull] GameObject airstrikePrefab;
    [SerializeField, NotNull] UIClickForwarder airstrikeButton;
    [SerializeField, NotNull] BlockBar ammoBar;
    [SerializeField, NotNull] Image aistrikeImage;
    [SerializeField] Color inactiveAirstrikeColor;
    [SerializeField] Color activeAirstrikeColor;

    public class Init : TankPlayUI.Init {
      public Init(
        TankPlayUIWithAmmo backing,
        StandardPlayUI.StandardPlayUIParameters parameters,
        IRxRef<uint> ammoCollectibles,
        Assets.Code.Cars.Projectiles.CarProjectileBinding projectileBinding,
        PlayScreen.EnableMovementControls enableMovementControlsFn
      ) : base(backing, parameters, projectileBinding, enableMovementControlsFn) {
        var maxAmmo = backing.maxAmmo;
        var ammoBar = backing.ammoBar;
        ammoBar.maxActions = maxAmmo;
        backing.aistrikeImage.color = backing.inactiveAirstrikeColor;
        ammoCollectibles.subscribe(backing.gameObject, (uint ammoCount) => {
          // The bar shows at most maxAmmo blocks: with maxAmmo 5, a count of 7 fills 5 and turns
          // the image to the active colour, while 3 fills 3 and keeps it inactive.
          ammoBar.activeActions = ammoCount < maxAmmo ? ammoCount : maxAmmo;
          backing.aistrikeImage.color = ammoCount >= maxAmmo ? backing.activeAirstrikeColor : backing.inactiveAirstrikeColor;
        });

        // Usable only while actions are active and ammo is at least maxAmmo; the negated less-than
        // reads as ammo >= maxAmmo.
        var airstrikeButton = new PlayUIButton(backing, new[] { backing.airstrikeButton.gameObject },
          new[] { InputController.playerActions.y },
          isActive: () => actionsActive.value && !(ammoCollectibles.value < maxAmmo));

        airstrikeButton.onClick.subscribe(backing.gameObject, _ => {
          // Spending resets the stored count to 0, and the prefab then spawns at the car body's
          // position with no rotation.
          ammoCollectibles.value = 0u;
          Object.Instantiate(backing.airstrikePrefab, parameters.baseParameters.car.body.transform.position, Quaternion.identity);
        });
      }
    }
  }
}

using System.Collections;
using Assets.Code.Cars.components;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI.Modules {
  /// <summary>
  /// The rocket boost button: the car flies as a rocket with the player's controls off, then the button fills up
  /// again over the rocket's cooldown.
  /// </summary>
  public class RocketBoostModule : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder _button;
    [SerializeField, NotNull] Image _cooldownImage;

    public void bind(RocketBoostComponent rocket, System.Act<bool> setControlsActive, Val<bool> actionsActive) {
      var flying = false;
      float readyAt = 0, cooldownStart = 0;

      IEnumerator boost() {
        flying = true;
        setControlsActive(false);
        yield return rocket.rocketRoutine();
        setControlsActive(true);
        flying = false;
        cooldownStart = Time.time;
        readyAt = cooldownStart + rocket.rocketCooldown;
      }

      new PlayUI.PlayUIButton(
        this, new[] { _button.gameObject }, new[] { InputController.playerActions.x },
        isActive: () => actionsActive.value
      ).onClick.subscribe(gameObject, _ => {
        if (!flying && Time.time >= readyAt) rocket.StartCoroutine(boost());
      });
      ASync.EveryFrame(this, () => {
        _cooldownImage.fillAmount = flying ? 0 : Time.time >= readyAt ? 1 : Mathf.InverseLerp(cooldownStart, readyAt, Time.time);
        return true;
      });
    }

    /// <summary>Hides the button, for a car that has no rocket.</summary>
    public void disable() => gameObject.SetActive(false);
  }
}

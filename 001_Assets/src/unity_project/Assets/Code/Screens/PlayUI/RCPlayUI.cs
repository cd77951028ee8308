/*
 * Adds a timed turbo boost to the standard play UI for an RC car. When the turbo button or the X
 * action is down and the cooldown has run out, the car gets the turbo speed parameters, turbo
 * particles start emitting and the turbo sound plays. After turboDuration, the car gets back the
 * parameters captured at construction and emission stops. Unity's Update feeds onUpdate, which
 * counts the cooldown down and drives the fill of the turbo image. The handler subscription is
 * tracked so that disposal removes it.
 */
using System;
using Assets.Code.Cars;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.dispose;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public class RCPlayUI : StandardPlayUI, IMB_Update {
    const string TURBO_GROUP = "Turbo";

    [SerializeField, AdvancedInspector.Group(TURBO_GROUP)] float turboDuration;
    [SerializeField, AdvancedInspector.Group(TURBO_GROUP)] float turboCooldown;
    [SerializeField, NotNull, AdvancedInspector.Group(TURBO_GROUP)] UIClickForwarder turbo;
    [SerializeField, NotNull, AdvancedInspector.Group(TURBO_GROUP)] CarSpeedParameters turboParameters;
    [SerializeField, NotNull, AdvancedInspector.Group(TURBO_GROUP)] Image turboImage;
    [SerializeField, NotNull, AdvancedInspector.Group(TURBO_GROUP)] SoundInfo turboSound;
    [SerializeField, NotNull, AdvancedInspector.Group(TURBO_GROUP)] RCTurboParticles defaultTurboParticles;
    [SerializeField, AdvancedInspector.Group(TURBO_GROUP)] Vector2 defaultTurboParticlesOffset;

    /// <summary>
    /// Raised once per Unity Update, so Init can hook per-frame work without being a MonoBehaviour.
    /// </summary>
    event Action onUpdate;
    public void Update() => onUpdate?.Invoke();

    public class Init : StandardPlayUI.Init {
      readonly RCPlayUI backing;

      /// <summary>
      /// Seconds until turbo can fire again; starts at 0, so turbo is ready at once.
      /// </summary>
      float cooldownLeft;

      public Init(
        RCPlayUI backing, StandardPlayUIParameters parameters
      ) : base(backing, parameters) {
        this.backing = backing;

        backing.onUpdate += onUpdate;
        // Tracked removal ensures the backing component stops calling this Init once it is
        // disposed.
        tracker.track(new Subscription(() => {
          if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
          backing.onUpdate -= onUpdate;
        }));

        var car = (Car)parameters.car;
        // Captured before any turbo is applied, so each turbo end restores these values and not
        // the boosted ones.
        var initialParameters = new CarSpeedParameters(car);
        // Particles exist only when the car has a player car; otherwise the option is empty and
        // every particle loop below does nothing.
        var maybeRcParticles = car.maybePlayerCar.map(playerCar =>
          CarParticles.getCarParticles(car, playerCar, backing.defaultTurboParticles, backing.defaultTurboParticlesOffset)
        );

        foreach (var rcParticles in maybeRcParticles) {
          // The system is kept playing with emission off, so toggling emission alone shows or
          // hides the trail.
          rcParticles.play();
          rcParticles.setEmission(false);
        }

        var turboButton = new PlayUIButton(
          backing, new[] { backing.turbo.gameObject },
          new[] { InputController.playerActions.x }, isActive: () => actionsActive.value
        );

        tracker.track(ASync.EveryFrame(backing, () => {
          // Checked every frame, so holding the button fires again as soon as the cooldown reaches
          // zero.
          if (turboButton.isDown && cooldownLeft <= 0f) {
            cooldownLeft = backing.turboCooldown;
            backing.turboParameters.apply(car);
            foreach (var rcParticles in maybeRcParticles) rcParticles.setEmission(true);
            if (backing.turboSound) backing.turboSound.play(1.0f);
            // The restore is scheduled on backing, tying the delayed callback to that component.
            ASync.WithDelay(backing.turboDuration, () => {
              initialParameters.apply(car);
              foreach (var rcParticles in maybeRcParticles) rcParticles.setEmission(false);
            }, backing);
          }
          return true;
        }));
      }

      void onUpdate() {
        cooldownLeft -= Time.deltaTime;
        // Example: with turboCooldown 4 and cooldownLeft 1, InverseLerp(4, 0, 1) gives 0.75. Once
        // cooldownLeft drops below 0 the result clamps to 1, a full image.
        backing.turboImage.fillAmount = Mathf.InverseLerp(backing.turboCooldown, 0f, cooldownLeft);
      }
    }
  }
}

/*
 * Skateboard play UI with jumping, tilt controls, a collectibles bar and a collectible-funded
 * invulnerability boost. Init first needs SkateboardAnimations under the player car's sprites and
 * a SkateboardCar. If either is missing, it logs an error and stops setting up. The animation
 * state machine is fed from input, railing, obstacle hits, velocity and invulnerability. Its state
 * in turn drives the car's knocked-down flag, sounds and input: while KnockedDown, carInput is
 * replaced with a neutral input. Jump cooldown is counted down in onUpdate, which Unity's Update
 * drives through the onUpdate event.
 */
using System;
using Assets.Code.Cars;
using Assets.modules.legacy_block_bar;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public class SkateboardPlayUI : StandardPlayUI {
    [SerializeField] float jumpForce = 30f;
    [SerializeField] float jumpCooldown = 1f;
    [SerializeField] float invulnerabilityDuration = 5f;
    [SerializeField, NotNull] UIClickForwarder jumpButton;
    [SerializeField, NotNull] UIClickForwarder invulnerabilityButton;
    [SerializeField, NotNull] DualButtonModule skateboardTilt;
    [SerializeField, NotNull] BlockBar collectiblesBar;
    [SerializeField] Vector2 jumpDirection = Vector2.up;
    [SerializeField] uint maxCollectibles = 5;
    [SerializeField, NotNull] Image invulnerabilityButtonImage;
    [SerializeField, NotNull] GameObject invulnerabilityContainer;
    [SerializeField] Color inactiveInvulnerabilityColor;
    [SerializeField] Color activeInvulnerabilityColor;
    [SerializeField] CarSpeedParameters invulnerabilityBoostParams;

    event Action onUpdate;
    public void Update() => onUpdate?.Invoke();

    public class Init : StandardPlayUI.Init {
      readonly SkateboardAnimations.Init animsInit;

      float currentJumpCooldown;

      public Init(
        SkateboardPlayUI backing, StandardPlayUIParameters parameters,
        BaseCarWithWheels car, IRxRef<uint> collectiblesCount
      ) : base(backing, parameters) {
        // Empty when the car has no player car or its sprites hold no SkateboardAnimations.
        var maybeClipsController = car.maybePlayerCar.flatMap(pCar =>
          pCar.sprites.GetComponentInChildrenOption<SkateboardAnimations>()
        );
        var maybeSkateboardCar = F.opt(car as SkateboardCar);

        if (maybeClipsController.isNone) {
          Log.d.error($"Component '{nameof(SkateboardAnimations)}' not found.");
          return;
        }

        if (maybeSkateboardCar.isNone) {
          Log.d.error($"Car is not '{nameof(SkateboardCar)}'.");
          return;
        }

        var clipsController = maybeClipsController.get;
        var skateboardCar = maybeSkateboardCar.get;

        // A copy of the limit, used both for the bar size and for the invulnerability unlock test.
        var maxCollectibles = backing.maxCollectibles;
        backing.collectiblesBar.maxActions = maxCollectibles;
        backing.invulnerabilityButtonImage.color = backing.inactiveInvulnerabilityColor;
        collectiblesCount.subscribe(backing.gameObject, collectibleCount => {
          // Example with maxCollectibles 5: a count of 7 shows 5 blocks with the active color,
          // while a count of 3 shows 3 blocks with the inactive color.
          backing.collectiblesBar.activeActions = collectibleCount < maxCollectibles ? collectibleCount : maxCollectibles;
          backing.invulnerabilityButtonImage.color =
            collectibleCount >= maxCollectibles
              ? backing.activeInvulnerabilityColor
              : backing.inactiveInvulnerabilityColor;
        });

        var isInvulnerable = RxRef.a(false);
        // Speed parameters from before any boost, restored when invulnerability ends.
        var initialCarParams = new CarSpeedParameters(skateboardCar);

        // Usable only when actions are active and the count has reached maxCollectibles; the
        // negated less-than means count >= max.
        var activateInvulnerabilityButton = new PlayUIButton(
          backing, new[] { backing.invulnerabilityButton.gameObject },
          new[] { InputController.playerActions.y },
          isActive: () =>
            actionsActive.value && !(collectiblesCount.value < maxCollectibles)
        );

        actionsActive
          .subscribe(backing.gameObject, isActive => backing.invulnerabilityContainer.SetActive(isActive));

        activateInvulnerabilityButton.onClick.subscribe(backing.gameObject, _ => {
          // Ignores presses while a boost is running, so the count is not spent twice and the
          // restore timer is not doubled.
          if (isInvulnerable.value) return;

          // Spending the collectibles also resets the bar and button color through the count
          // subscription above.
          collectiblesCount.value = 0;
          isInvulnerable.value = true;
          backing.invulnerabilityBoostParams.apply(skateboardCar);
          ASync.WithDelay(backing.invulnerabilityDuration, () => {
            initialCarParams.apply(skateboardCar);
            isInvulnerable.value = false;
          }, backing);
        });

        isInvulnerable
          .subscribe(backing.gameObject, skateboardCar.setInvulnerabilityState);

        // onDown mapped to true and onUp to false are merged into one value starting at false,
        // giving the animations a pressed state.
        animsInit = new SkateboardAnimations.Init(
          clipsController,
          go.onDown.map(_ => true).join(go.onUp.map(_ => false)).toRxVal(false),
          skateboardCar.isRailing,
          skateboardCar.obstacleHit,
          skateboardCar.carVelocity,
          isInvulnerable);

        animsInit.animState.subscribe(backing.gameObject, state => {
          // StandingUp counts as knocked down too, so the flag stays set until the car has fully
          // recovered.
          var isKnockedDown = state == SkateboardAnimState.KnockedDown || state == SkateboardAnimState.StandingUp;
          skateboardCar.setKnockedDownState(isKnockedDown);
          // An invulnerable car keeps its speed when knocked down; otherwise it is stopped dead.
          if (isKnockedDown && !isInvulnerable.value) car.body.velocity = Vector3.zero;
        });

        // changes() yields old/new pairs, so sound control can react to the transition and not
        // just the current state.
        animsInit.animState.changes().subscribe(backing.gameObject, tpl => {
          var (oldState, newState) = tpl;
          skateboardCar.soundControl(oldState, newState);
        });

        // Runs only when a PlayScreen instance exists; otherwise sounds are never paused by this
        // UI.
        foreach (var levelInit in PlayScreen.instance) {
          levelInit.pauseState.subscribe(backing.gameObject, isPaused => {
            skateboardCar.pauseSounds(isPaused == PlayUI.PauseState.PAUSED);
          });
        }

        // The module wires itself up on construction, and its result is not kept; tilt follows
        // tiltActive, not actionsActive.
        new DualButtonModule.Init(
          backing, backing.skateboardTilt,
          new[] { InputController.playerActions.left },
          new[] { InputController.playerActions.right },
          pauseState: () => tiltActive.value
        ).forSideEffects();

        var jumpButton = new PlayUIButton(
          backing, new[] { backing.jumpButton.gameObject },
          new[] { InputController.playerActions.x, InputController.playerActions.zeroKey },
          isActive: () => actionsActive.value
        );


        jumpButton.onDown.subscribe(backing.gameObject, _ => {
          // No jump starts while knocked down, although StandingUp allows it.
          if (animsInit.animState.value == SkateboardAnimState.KnockedDown) return;

          // Jumps need the wheels on the ground and an elapsed cooldown. The direction is
          // normalized, so the impulse strength is jumpForce whatever length jumpDirection has.
          if (!car.wheelsInAir.value && currentJumpCooldown <= 0) {
            car.body.AddForce(backing.jumpDirection.normalized * backing.jumpForce, ForceMode2D.Impulse);
            currentJumpCooldown = backing.jumpCooldown;
          }
        });

        backing.onUpdate += onUpdate;
      }

      void onUpdate() {
        // Keeps falling below zero while idle; the <= 0 check above treats any negative value as
        // ready.
        currentJumpCooldown -= Time.deltaTime;
      }

      /// <summary>
      /// While KnockedDown the car gets DriveMode.Nothing with 0 input; in every other state the
      /// input from the base class passes through.
      /// </summary>
      public override CarInput carInput =>
        animsInit.animState.value == SkateboardAnimState.KnockedDown
          ? new CarInput(BaseCar.DriveMode.Nothing, 0.0f)
          : _carInput;
    }
  }
}

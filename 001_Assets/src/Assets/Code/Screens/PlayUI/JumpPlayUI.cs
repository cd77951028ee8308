/*
 * Adds a jump button to the standard play screen. A press after the cooldown has passed plays a
 * sound, scales the car body's velocity, adds an upward impulse, and plays jump particles when the
 * car is a player car. A per-frame task then refills the jump image from 0 to 1 over the cooldown.
 */
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public class JumpPlayUI : StandardPlayUI {
    public new class Init : StandardPlayUI.Init {
      public Init(
        JumpPlayUI backing, StandardPlayUIParameters parameters
      ) : base(backing, parameters) {
        // Starts at 0, so the first press is allowed at once.
        var nextJumpTime = 0f;

        Car car = (Car) parameters.car;
        var maybeJumpParticles = car.maybePlayerCar
          .map(playerCar => CarParticles.getCarParticles(car, playerCar, backing.defaultJumpParticles, backing.defaultJumpParticlesOffset));

        var jumpButton = new PlayUIButton(
          backing,
          new[] { backing.jump.gameObject },
          new[] { InputController.playerActions.x },
          isActive: () => actionsActive.value
        );
        jumpButton.onDown.subscribe(backing.gameObject, _ => {
          if (nextJumpTime <= Time.time) {
            backing.jumpSound.playIfSet();
            // If the multiply is per component, the default multiplier (1, 0) keeps horizontal
            // speed and zeroes vertical speed, so velocity (3, -2) becomes (3, 0) before the push.
            car.body.velocity = car.body.velocity.multiply(backing.multiplyVelocityBeforeJump);
            car.body.AddForce(Vector2.up * backing.jumpForce, ForceMode2D.Impulse);

            var jumpStartTime = Time.time;
            nextJumpTime = jumpStartTime + backing.jumpCooldown;
            foreach (var jumpParticles in maybeJumpParticles)
              jumpParticles.play();

            ASync.EveryFrame(backing, () => {
              if (nextJumpTime > Time.time) {
                // With a 2 s cooldown started at t=10, the fill is 0.25 at t=10.5.
                backing.jumpImage.fillAmount = Mathf.InverseLerp(jumpStartTime, nextJumpTime, Time.time);
                return true;
              }
              backing.jumpImage.fillAmount = 1;
              return false;
            });
          }
        });
      }
    }

    [SerializeField, NotNull] Image jumpImage;
    [SerializeField, NotNull] UIClickForwarder jump;
    [SerializeField, NotNull] SoundInfo jumpSound;
    [SerializeField] float jumpForce, jumpCooldown;
    [SerializeField, NotNull] JumpParticles defaultJumpParticles;
    [SerializeField] Vector2 defaultJumpParticlesOffset;
    [SerializeField] Vector2 multiplyVelocityBeforeJump = Vector2.right;
  }
}

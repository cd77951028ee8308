/*
 * Drives the Animator's "speed" float, fixed at 1 in menus, and skips writes while the animator is
 * inactive or disabled.
 */
using UnityEngine;
using JetBrains.Annotations;

namespace Assets.Code.CarVisuals {
  public class CarAnimationWithAnimator : CarAnimationSimple {
    [NotNull] public Animator animator;

    public override void inMenuUpdate() {
      if (animator.isActiveAndEnabled) animator.SetFloat("speed", 1f);
    }

    protected override void setSpeed(float speed) {
      if (animator.isActiveAndEnabled) animator.SetFloat("speed", speed);
    }
  }
}

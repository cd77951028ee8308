/*
 * Writes the computed animation speed straight into the Spine skeleton's timeScale and does
 * nothing in menus.
 */
using UnityEngine;
using Spine.Unity;

namespace Assets.Code.CarVisuals {
    public class CarAnimationWithSkeletonAnimation : CarAnimationSimple {
        public SkeletonAnimation skeletonAnimation;

        public override void inMenuUpdate() {
        }

        protected override void setSpeed(float speed) {
            skeletonAnimation.timeScale = speed;
        }
    }
}

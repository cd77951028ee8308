/*
 * Toggle binding that plays a short scale pulse on a chosen transform whenever it is switched on.
 */
using com.beltelor.TLPLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Bindings
{
    public class AnimatedToggleBinding : ToggleBinding
    {
        [SerializeField, NotNull] private Transform animateOnEnable;

        public override void setEnabled(bool enabled) {
            base.setEnabled(enabled);
            // The pulse scales the transform relative to its current size by 1.15 over 0.15
            // seconds, using the manager's single yo-yo loop.
            if (enabled)
                animateOnEnable.tweenScaleRelative(Vector3.one*1.15f, Eases.quadOut, 0.15f)
                    .managed(TweenManager.Loop.singleYoYo).play();
        }
    }
}

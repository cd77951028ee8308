/*
 * Tweens a BlockLightManager's globalLightValue through TweenFloatBase, which owns the timing and
 * interpolation and calls these two overrides to read and write the value.
 */
using Assets.MiniScripts.Util;
using Code.Blocks;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [AddComponentMenu("")]
    [RequireComponent(typeof(BlockLightManager))]
    class TweenBlockLightManagerLightValue : TweenFloatBase<BlockLightManager>
    {

        /// <param name="value">The float value to set.</param>
        /// <returns>The previously set value.</returns>
        public override float SetValue(float value = 0)
        {
            component.globalLightValue = value;
            // Returns the value saved when the tween started, not the value just replaced. The
            // base uses this result as one end of the interpolation.
            return originalValue;
        }

        public override float SetOriginalValue()
        {
            return component.globalLightValue;
        }
    }
}

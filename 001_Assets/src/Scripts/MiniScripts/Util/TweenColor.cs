using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [AddComponentMenu("")]
    [RequireComponent(typeof(SpriteRenderer))]
    class TweenColor : TweenColorBase<SpriteRenderer>
    {
        /// <param name="color">The color to set.</param>
        /// <returns>The previously set color.</returns>
        /// <remarks>
        /// Notice that if your component does not have a color then you can set it to an argument called value and create a divider with the word return. For example:
        /// public override Color SetColor(Color value = default) {
        ///     return default;
        /// }
        /// </remarks>
        public override Color SetColor(Color color = default)
        {
            component.color = color;
            return originalColor;
        }

        public override Color SetOriginalColor()
        {
            return component.color;
        }
    }
}

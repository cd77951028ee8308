using UnityEngine;
using UnityEngine.UI;

namespace Assets.MiniScripts.Util
{
    [AddComponentMenu("")]
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    class TweenTextUIColor : TweenColorBase<UnityEngine.UI.Text>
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
            this.component.color = color;
            return originalColor;
        }

        public override Color SetOriginalColor()
        {
            return this.component.color;
        }
    }
}

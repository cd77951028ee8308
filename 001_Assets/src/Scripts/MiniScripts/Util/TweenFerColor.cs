using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [AddComponentMenu("")]
    [RequireComponent(typeof(Renderer))]
    class TweenFerColor : TweenColorBase<Renderer>
    {
        /// <param name="color">The color to set.</param>
        /// <returns>The previously set color.</returns>
        /// <remarks>
        /// Notice that if your component does not have a color then you can set it to an argument called value and create a divider with the word return. For example:
        /// public override Color SetColor(Color value = default) {
        ///     return default;
        /// }
        /// </remarks>
        public override Color SetColor(Color color = default) {
            var index = 0;
            foreach (var mat in component.materials)
            {
                component.materials[index++].color = color;
            }
            return originalColor;
        }

        public override Color SetOriginalColor() 
        {
            return component.material.color;
        }
    }
}

using System.Collections;
using AdvancedInspector;
using UnityEngine;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using Coroutine = UnityEngine.Coroutine;

namespace Assets.MiniScripts.Util
{
    /// <remarks>
    /// This is base class for tween color script. It has all main functions and values that don't depend from a certain component.
    /// The Type variable of the component that you would like to use is T. The component is found with the GetComponent function.
    /// This is because you can predefine which component will be used (for example: SpriteRenderer, Image, Renderer, etc.),
    /// so in the child class you will need to define only set color and set original color.
    /// </remarks>
    abstract class TweenColorBase<T> : MonoBehaviour
    {

        [SerializeField] float duration = 1f;                   // How long will it take to fade the color.
        [SerializeField] Color color;                           // What color should this object fade to.
        [SerializeField] bool randomTween;                      // Should it choose a duration from a range.
        [SerializeField, AdvancedInspector.Inspect("RandomTween")]
        float from;                                             /* The minimum value for the random tween. It uses Inspect attribute and assigns a RandomTween
                                                                 * function to it, which checks if randomTween bool is checked. 
                                                                 */
        [SerializeField, AdvancedInspector.Inspect("RandomTween")]
        float to;                                               // The maximum value for the random tween. See above from variable.

        protected T component;                                  // The component variable created from our specified type.
        protected Color originalColor;                          // The original color variable which will store original color from the component.
        Coroutine coroutine;                                    // A coroutine variable used to fade our object.

        /// <summary>
        /// A function that sets the color of a specified component.
        /// </summary>
        /// <param name="color">The color to set.</param>
        /// <returns>The previously set color.</returns>
        /// <remarks>
        /// For example Renderer does not have a color component. It does have a material which contains color. 
        /// </remarks>
        public abstract Color SetColor(Color color = default);

        /// <summary>
        /// A function that saves the original color of a specified component.
        /// </summary>
        /// <returns>The original color of the component.</returns>
        /// <remarks>
        /// All of the components that we know of store color in a variable called color. For example:
        /// public override Color SetOriginalColor() {
        ///     return component.color;
        /// }
        /// </remarks>
        public abstract Color SetOriginalColor();


        /// <summary>
        /// A function that sets the duration of tween.
        /// </summary>
        /// <param name="duration"></param>
        public void setDuration(float duration) => this.duration = duration;

        /// <summary>
        /// A function that ties the color tween with the class seconds variable.
        /// </summary>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartColorTweenWithDuration()
        {
            getComponent();
            originalColor = SetOriginalColor();
            if (coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(ColorTween(duration, SetColor()));
        }

        /// <param name="seconds">Duration in seconds to tween the color.</param>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartColorTween(float seconds)
        {
            getComponent();
            originalColor = SetOriginalColor();
            if (coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(ColorTween(seconds, SetColor()));
        }

        /// <summary>
        /// A function that returns the color duration as oppose to tween, back to the original color.
        /// </summary>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartReverseColorTweenWithDuration()
        {
            getComponent();
            if (coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(ColorTween(duration, SetColor(), true));
        }

        /// <param name="seconds">Duration in seconds to tween the color.</param>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartReverseColorTween(float seconds)
        {
            getComponent();
            if (coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(ColorTween(seconds, SetColor(), true));
        }

        /// <summary>
        /// A function that generates random tween duration value.
        /// </summary>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartRandomColorTween()
        {
            StartColorTween(UnityEngine.Random.Range(from, to));
        }


        /// <summary>
        /// A function that generates random reverse tween duration value.
        /// </summary>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartRandomReverseColorTween()
        {
            StartReverseColorTween(UnityEngine.Random.Range(from, to));
        }


        /// <summary>
        /// A coroutine that tweens the color for a specific amount of time.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// The Coroutines returns an enumerator executes it until it is done.
        /// The variables that were set in StartColorTween function passes to this function. A type of coroutine is IEnumerator.
        /// Which has a variable for processing, which calculates the start color, end color, and gives the progress vector, which is a
        /// ratio from start and end color, when the next element is executed it starts from the place where it stopped.   
        /// </remarks>
        IEnumerator ColorTween(float seconds, Color color, bool reverse = false)
        {
            foreach (var p in new CoroutineInterval(seconds.seconds()))
            {
                SetColor(reverse ? Color.Lerp(color, this.color, 1 - p.value) : Color.Lerp(this.color, color, 1 - p.value));  // Progress value is updated based on Color from and to.
                yield return null;                                                                                            // Frame is refreshed, wait for next update, which starts on the next progress value.
            }

            SetColor(reverse ? originalColor : this.color);
        }


        /// <summary>
        /// A function that finds the specified component.
        /// </summary>
        public void getComponent() 
        {
            if (component == null) component = gameObject.GetComponent<T>();
        }


        /// <summary>
        /// A function that determines whether you would like to randomize the tween duration.
        /// </summary>
        /// <remarks>
        /// This function handles AdvancedInspector visibility only.
        /// </remarks>
        bool RandomTween() => randomTween;
    }
}

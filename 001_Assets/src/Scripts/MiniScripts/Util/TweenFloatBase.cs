using System.Collections;
using AdvancedInspector;
using UnityEngine;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using Coroutine = UnityEngine.Coroutine;

namespace Assets.MiniScripts.Util
{
    /// <remarks>
    /// This is base class for tween float script. It has all main functions and values that don't depend from a certain component.
    /// The Type variable of the component that you would like to use is T. The component is found with the GetComponent function.
    /// This is because you can predefine which component will be used,
    /// so in the child class you will need to define only set value and set original value.
    /// </remarks>
    abstract class TweenFloatBase<T> : MonoBehaviour
    {

        [SerializeField] float duration = 1f;                   // How long will it take to tween the value.
        [SerializeField] float value;                           // What value should this object tween to.
        [SerializeField] bool randomTween;                      // Should it choose a duration from a range.
        [SerializeField, AdvancedInspector.Inspect("RandomTween")]
        float from;                                             /* The minimum value for the random tween. It uses Inspect attribute and assigns a RandomTween
                                                                 * function to it, which checks if randomTween bool is checked. 
                                                                 */
        [SerializeField, AdvancedInspector.Inspect("RandomTween")]
        float to;                                               // The maximum value for the random tween. See above from variable.

        protected T component;                                  // The component variable created from our specified type.
        protected float originalValue;                          // The original value variable which will store original value from the component.
        Coroutine coroutine;                                    // A coroutine variable used to tween our object.

        /// <summary>
        /// A function that sets the float value of a specified component.
        /// </summary>
        /// <param name="value">The float value to set.</param>
        /// <returns>The previously set value.</returns>
        public abstract float SetValue(float value = 0);

        /// <summary>
        /// A function that saves the original value of a specified component.
        /// </summary>
        /// <returns>The original value of the component.</returns>
        public abstract float SetOriginalValue();


        /// <summary>
        /// A function that ties the tween with the class duration variable.
        /// </summary>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartTweenWithDuration()
        {
            getComponent();
            originalValue = SetOriginalValue();
            if (coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(ColorTween(duration, SetValue()));
        }

        /// <param name="seconds">Duration in seconds to tween the value.</param>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartTween(float seconds)
        {
            getComponent();
            originalValue = SetOriginalValue();
            if (coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(ColorTween(seconds, SetValue()));
        }

        /// <summary>
        /// A function that tweens the value back to the original value over the duration.
        /// </summary>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartReverseColorTweenWithDuration()
        {
            getComponent();
            if (coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(ColorTween(duration, SetValue(), true));
        }

        /// <param name="seconds">Duration in seconds to tween the value.</param>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartReverseColorTween(float seconds)
        {
            getComponent();
            if (coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(ColorTween(seconds, SetValue(), true));
        }

        /// <summary>
        /// A function that generates random tween duration value.
        /// </summary>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartRandomColorTween() => StartTween(UnityEngine.Random.Range(from, to));


        /// <summary>
        /// A function that generates random reverse tween duration value.
        /// </summary>
        /// <remarks>
        /// CALL THIS FUNCTION FROM A METHOD IN UNITY, IF YOU DID NOT SET THE METHOD AS PUBLIC, OTHERWISE THIS SCRIPT WON'T BE TRIGGERED.
        /// </remarks>
        public void StartRandomReverseColorTween() => StartReverseColorTween(UnityEngine.Random.Range(from, to));


        /// <summary>
        /// A coroutine that tweens the float for a specific amount of time.
        /// </summary>
        /// <returns></returns>
        /// <remarks> 
        /// The Coroutines returns an enumerator executes it until it is done.
        /// The variables that were set in StartTween function passes to this function. A type of coroutine is IEnumerator.
        /// Which has a variable for processing, which calculates the start value, end value, and gives the progress, which is a
        /// ratio from start and end value, when the next element is executed it starts from the place where it stopped.   
        /// </remarks>
        IEnumerator ColorTween(float seconds, float value, bool reverse = false)
        {
            foreach (var p in new CoroutineInterval(seconds.seconds()))
            {
                SetValue(reverse ? Mathf.Lerp(value, this.value, 1 - p.value) : Mathf.Lerp(this.value, value, 1 - p.value));    // Progress value is updated based on value from and to.
                yield return null;                                                                                // Frame is refreshed, wait for next update, which starts on the next progress value.
            }

            SetValue(reverse ? originalValue : this.value);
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


        /// <summary>
        /// A function that sets the duration of tween.
        /// </summary>
        /// <param name="duration"></param>
        public void setDuration(float duration) => this.duration = duration;
    }
}

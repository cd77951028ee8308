/*
 * Animates the attached Light's intensity by coroutine, over a caller-given number of seconds,
 * moving between the value captured in Awake and the configured intensity.
 */
using System.Collections;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [AddComponentMenu("")]
    [RequireComponent(typeof(Light))]
    class TweenLightIntensity : MonoBehaviour, IMB_Awake
    {

        [SerializeField] float intensity;
        
        Light light;
        float startingIntensity;

        public void Awake()
        {
            light = gameObject.GetComponent<Light>();
            // Captured only once, so a reverse tween always returns to the intensity the light had
            // at Awake, not its value before the latest tween.
            startingIntensity = light.intensity;
        }

        public void StartTween(float seconds)
        {
            // Running tweens are not stopped, so starting another while one runs makes both write
            // intensity each frame.
            StartCoroutine(Tween(seconds));
        }

        public void StartReverseTween(float seconds)
        {
            StartCoroutine(Tween(seconds, true));
        }

        IEnumerator Tween(float seconds, bool reverse = false)
        {
            foreach(Percentage p in new CoroutineInterval(seconds.seconds()))
            {
                light.intensity = reverse ? Mathf.Lerp(startingIntensity, intensity, 1 - p.value) : Mathf.Lerp(intensity, startingIntensity, 1 - p.value);
                yield return null;
            }
            // Ends exactly on the target value regardless of frame timing.
            light.intensity = reverse ? startingIntensity : intensity;
        }
    }
}

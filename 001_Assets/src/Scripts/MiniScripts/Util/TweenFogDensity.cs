/*
 * Animates RenderSettings.fogDensity by coroutine over a caller-given number of seconds, moving
 * between a captured starting density and the configured density. StartTween recaptures the
 * current density before it runs. StartReverseTween reuses the last capture, so it returns the fog
 * to the density seen at Start or before the latest forward tween.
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
    class TweenFogDensity : MonoBehaviour, IMB_Start
    {
        [SerializeField] float density;
        float startingValue;

        public void Start()
        {
            UpdateStartingValue();
        }

        public void StartTween(float seconds)
        {
            UpdateStartingValue();
            // Earlier tweens are not stopped, so overlapping calls each write fogDensity every
            // frame.
            StartCoroutine(Tween(seconds));
        }

        public void StartReverseTween(float seconds)
        {
            StartCoroutine(Tween(seconds, true));
        }

        IEnumerator Tween(float seconds, bool reverse = false)
        {
            foreach (Percentage p in new CoroutineInterval(seconds.seconds()))
            {
                RenderSettings.fogDensity = reverse ? Mathf.Lerp(startingValue, density, 1 - p.value) : Mathf.Lerp(density, startingValue, 1 - p.value);
                yield return null;
            }
            // The final assignment lands exactly on the endpoint whatever the frame timing was.
            RenderSettings.fogDensity = reverse ? startingValue : density;
        }

        void UpdateStartingValue()
        {
            startingValue = RenderSettings.fogDensity;
        }
    }
}

/*
 * Drives the global fog in RenderSettings toward the values serialized on this component. Entering
 * the trigger or calling SetFogColor snaps only the color. SetGlobalFog snaps mode, density and
 * distances. The tween methods each start a coroutine that blends from the current fog toward the
 * targets over a number of seconds. Tweens are not cancelled, so overlapping calls each write the
 * fog every frame.
 */
using System.Collections;
using UnityEngine;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;

namespace Assets.Textures.Props.Prehistoric.miniScripts {
    [AddComponentMenu("")]
    public class EditFogColor : MonoBehaviour, IMB_OnTriggerEnter2D 
    {
        [SerializeField] private float duration;

        // fog state
        [SerializeField] private Color color;
        [SerializeField] private FogMode fogMode;
        [SerializeField]
        private float fogDensity;
        [SerializeField] 
        private float startFog;
        [SerializeField]
        private float endFog;

        /// <summary>
        /// Snaps the color with no tween, whatever duration is set.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D other){
            RenderSettings.fogColor = color;
        }
         
        /// <summary>
        /// Sets fogMode as well; the tweens never touch fogMode.
        /// </summary>
        public void SetGlobalFog() {
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogStartDistance = startFog;
            RenderSettings.fogEndDistance = endFog;
        }


        public void SetFogColor() {
            RenderSettings.fogColor = color;
        }

        /// <summary>
        /// Uses the serialized duration, so a setDuration call only affects tweens started after
        /// it.
        /// </summary>
        public void ColorTweenWithDuration() {
            StartCoroutine(TweenColor(duration));
        }

        public void ColorTween(float seconds) {
            StartCoroutine(TweenColor(seconds));
        }

        public void FogModeTween(float seconds) {
            StartCoroutine(TweenFogMode(seconds));
        }

        IEnumerator TweenColor(float seconds) {
            // Captures the color at tween start, so the blend runs from whatever the fog was then,
            // not from a stored color.
            var originalColor = RenderSettings.fogColor;
            foreach (Percentage p in new CoroutineInterval(seconds.seconds())) {
                // Lerp(color, original, 1 - p) gives the original color at p = 0 and the target at
                // p = 1; at p = 0.25 the result is 75% original and 25% target.
                RenderSettings.fogColor = Color.Lerp(color, originalColor, 1 - p.value);

                yield return null;
            }
        }

        IEnumerator TweenFogMode(float seconds) {
            // Start values are read once, so later outside changes to these settings are
            // overwritten by the blend.
            var startingStartFog = RenderSettings.fogStartDistance;
            var startingEndFog = RenderSettings.fogEndDistance;
            var startingDensity = RenderSettings.fogDensity;
            foreach (Percentage p in new CoroutineInterval(seconds.seconds())) {
                RenderSettings.fogStartDistance = Mathf.Lerp(startFog, startingStartFog, 1 - p.value);
                RenderSettings.fogEndDistance = Mathf.Lerp(endFog, startingEndFog, 1 - p.value);
                RenderSettings.fogDensity = Mathf.Lerp(fogDensity, startingDensity, 1 - p.value);

                yield return null;
            }

            // Snaps to the exact targets after the loop, so the end state does not depend on the
            // last percentage the interval produced.
            RenderSettings.fogStartDistance = startFog;
            RenderSettings.fogEndDistance = endFog;
            RenderSettings.fogDensity = fogDensity;
        }

        public void setDuration(float duration) => this.duration = duration;
    }
}

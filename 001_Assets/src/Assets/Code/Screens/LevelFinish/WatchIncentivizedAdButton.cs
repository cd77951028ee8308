/*
 * Runs a level-finish button that offers a rewarded ad, gated by a cooldown whose end time is kept
 * in player prefs. The MonoBehaviour holds the scene references and turns Unity's OnEnable into an
 * event. Init subscribes to that event to refresh the countdown text and the active/inactive
 * visuals once per second. It also passes clicks through only once the cooldown is over, and owns
 * the scale and shake tweens. CooldownPref stores the moment the cooldown ends, and
 * resetCooldownTimer starts a new wait from the current time.
 */
using System;
using JetBrains.Annotations;
using DG.Tweening;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.LevelFinish {
    public class WatchIncentivizedAdButton : MonoBehaviour, IMB_OnEnable {
        [SerializeField][NotNull] GameObject active;
        [SerializeField][NotNull] GameObject inactive;
        [SerializeField][NotNull] Text countDown;
        
        /// <summary>
        /// Init subscribes here in its constructor, so each enable of the button starts another
        /// refresh loop.
        /// </summary>
        event Action onEnable;
        public void OnEnable() {
            onEnable?.Invoke();
        }

        /// <summary>
        /// Exactly one of the two child objects is shown at a time.
        /// </summary>
        void setButtonActivated(bool isActivated) {
            active.SetActive(isActivated);
            inactive.SetActive(!isActivated);
        }

        public class Init {
            readonly WatchIncentivizedAdButton backing;
            readonly Sequence shakeAnimation;
            readonly CooldownPref cooldown;
            public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> uiClick;
            
            public bool adCooldownFinished => cooldown.cooldownFinished;
            public void resetCooldownTimer() => cooldown.resetCooldownTimer();
            
            public Init(WatchIncentivizedAdButton backing, string prefKey, Duration cooldownDuration) {
                this.backing = backing;
                cooldown = new CooldownPref(prefKey, cooldownDuration);
                backing.onEnable += () => {
                    // The callback returns backing.enabled, so each tick's result depends on
                    // whether the component is still enabled.
                    ASync.EveryXSeconds(1, backing, () => {
                        var remaining = cooldown.timeToCooldownFinished;
                        // Only the Minutes and Seconds parts of the TimeSpan are shown, so 90
                        // seconds remaining reads 01:30.
                        backing.countDown.text = $"{remaining.Minutes:00}:{remaining.Seconds:00}";
                        backing.setButtonActivated(cooldown.cooldownFinished);
                        return backing.enabled;
                    });
                };
                // Clicks made while the cooldown is still running are dropped before they reach
                // subscribers.
                uiClick = backing.gameObject.uiClick().filter(_ => adCooldownFinished);

                // A loop count of -1 repeats the shake forever in DOTween; the sequence is built
                // paused and starts only through changeShakeState.
                shakeAnimation = createShakeAnimation(0, loops: -1, amplitude: 5);
            }

            /// <summary>
            /// One cycle tilts to -amplitude over 0.15s, then swings four 0.05s yoyo steps toward
            /// +amplitude, then returns to zero in 0.05s and waits 1s. That is 1.4s per loop before
            /// any delay.
            /// </summary>
            Sequence createShakeAnimation(float delay, int loops, int amplitude) {
                var target = backing.transform;
                
                var animShakeLeft = target.DORotate(Vector3.forward * -amplitude, 0.15f, RotateMode.Fast)
                    .SetEase(Ease.InQuad);
                
                var animShakeRight = target.DORotate(Vector3.forward * amplitude, 0.05f)
                    .SetLoops(4, LoopType.Yoyo)
                    .SetEase(Ease.InOutQuad);
                
                var animShakeZero = target.DORotate(Vector3.zero, 0.05f)
                    .SetEase(Ease.OutQuad);
                
                var sequence = DOTween.Sequence()
                    .Append(animShakeLeft)
                    .Append(animShakeRight)
                    .Append(animShakeZero)
                    .AppendInterval(1f)
                    .SetLoops(loops)
                    .SetDelay(delay)
                    .Pause();
                
                return sequence;
            }

            public void setActive(bool active) => backing.gameObject.SetActive(active);

            public void animateIn() {
                // Resetting the scale first makes the tween always start from zero, even if an
                // earlier tween left the scale partway.
                backing.transform.localScale = Vector3.zero;
                backing.transform
                    .DOScale(Vector3.one, 0.5f)
                    .SetEase(Ease.OutBounce)
                    .Play();
            }

            public void animateOut() {
                backing.transform.localScale = Vector3.one;
                backing.transform
                    .DOScale(Vector3.zero, 0.5f)
                    .SetEase(Ease.InOutQuad)
                    .Play();
            }

            /// <summary>
            /// Rewind moves the sequence back to its start and pauses it, so replaying begins a
            /// fresh shake cycle.
            /// </summary>
            public void changeShakeState(bool enabled) {
                if (enabled)
                    shakeAnimation.Play();
                else 
                    shakeAnimation.Rewind();
            }
        }

        public class CooldownPref {
            readonly PrefVal<DateTime> cooldownFinishedAt;
            readonly Duration cooldown;

            public CooldownPref(string prefName, Duration cooldown) {
                this.cooldown = cooldown;
                // A key that was never written defaults to DateTime.MinValue, so a new player
                // starts with the cooldown already finished.
                cooldownFinishedAt = PrefVal.player.dateTime(prefName, DateTime.MinValue);
            }
            
            public bool cooldownFinished => cooldownFinishedAt.value <= DateTime.Now;
            public TimeSpan timeToCooldownFinished => cooldownFinishedAt.value - DateTime.Now;

            /// <summary>
            /// With a 5 minute cooldown reset at 12:00 local time, cooldownFinished stays false
            /// until 12:05.
            /// </summary>
            public void resetCooldownTimer() => cooldownFinishedAt.value = DateTime.Now + cooldown;
        }
    }
}

/*
 * Shows a text bubble when a body-layer collider enters this trigger and types the bubble's preset
 * text one letter at a time. On entry it saves and clears the text and plays the popup animation.
 * If a car instance exists, it can also turn off play controls, then starts the car's braking
 * routine and begins typing once the braking duration has passed. Update lets a pointer press
 * speed up typing or close a finished bubble. closePopup reverses the popup, then restores
 * controls, hides the bubble and fires onClose.
 */
using System.Collections;
using Assets.Code.Screens;
using AdvancedInspector;
using com.beltelor.LORVARELGame.Components.Cars;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.InputUtils;
using UnityEngine.Serialization;
using unity_setting_handles;

namespace Assets.Code.Triggers
{
    [RequireComponent(typeof(Collider2D))]
    public class TextBubbleOnTrigger : MonoBehaviour, IMB_OnTriggerEnter2D, IMB_Update, IMB_Awake, IMB_OnValidate {
        [SerializeField] bool turnOffControlsDuringText = true;
        
        [SerializeField] bool closeAfterDelay = true;
        [SerializeField] bool closeOnClick = true;
        [SerializeField] float delayBeforeClose = 1;

        [SerializeField] float letterPopDuration = .1f;
        [SerializeField] float letterPopFastDuration = .005f;

        [SerializeField] float breakingDuration = .2f;
  
        enum State {
            NotStarted,
            Ongoing,
            OngoingFast,
            FinishedTyping,
            Closing
        }

        [SerializeField] [NotNull] TextBubbleBinding textBubble;
        [SerializeField] UnityEvent onClose;

        static Option<PlayScreen.Init.LevelInit> playScreenOpt => PlayScreen.instance;

        State state = State.NotStarted;
        Option<UnityEngine.Coroutine> breakCorOpt = F.none<UnityEngine.Coroutine>();

        /// <summary>
        /// Working per-letter delay: reset to letterPopDuration when the bubble starts, and swapped
        /// to the fast value by a press.
        /// </summary>
        float _letterPopDuration;
        bool triggered;

        string message;

        public void Awake() {
            textBubble.gameObject.SetActive(false);
        }

        /// <summary>
        /// Waits _letterPopDuration after each appended letter. The duration is checked every
        /// letter, so a switch to the fast speed takes effect from the next letter without
        /// restarting. The cached WaitForSeconds is rebuilt only when the duration changes.
        /// </summary>
        IEnumerator typeText(System.Action onTypingFinished) {
            var dur = _letterPopDuration;
            var wait = new WaitForSeconds(dur);

            foreach (var letter in message) {
                textBubble.text.text += letter;

                if (dur != _letterPopDuration) {
                    dur = _letterPopDuration;
                    wait = new WaitForSeconds(dur);
                }
                
                yield return wait;
            }

            // Typing may end in the fast state. Setting FinishedTyping here is what lets a later
            // press close the bubble. With closeAfterDelay off, only a click (when closeOnClick is
            // set) or an outside call to closePopup closes it.
            state = State.FinishedTyping;
              
            if (closeAfterDelay)
                ASync.WithDelay(delayBeforeClose, onTypingFinished, this, TimeScale.Unity);
        }

        public void closePopup() {
            // The Closing guard means repeated calls, such as the auto-close timer plus a click,
            // run the close sequence only once.
            if (state == State.Closing) return;
            state = State.Closing;

            // Stops the braking routine if it is still running, so it does not keep acting after
            // the bubble closes.
            foreach (var cor in breakCorOpt)
                StopCoroutine(cor);
            breakCorOpt = F.none<UnityEngine.Coroutine>();
              
            textBubble.popupAnim.DOPlayBackwards();
            // Waits for the popup animation's duration so the bubble is hidden only after the
            // reversed animation has played.
            ASync.WithDelay(textBubble.popupAnim.duration, () => {
                if (turnOffControlsDuringText) {
                    foreach(var t in playScreenOpt)
                        t.setControlsActive(true, true, true);
                }
                    
                textBubble.gameObject.SetActive(false);
                onClose.Invoke();
            }, this, TimeScale.Unity);
        }

        public void OnTriggerEnter2D(Collider2D collision) {
            if (!enabled) return;
            
            // triggered is set inside the car loop, so it latches only once a car instance exists.
            if (triggered) return;
            
            if (collision.gameObject.layer == (int) Layers.Body) {
                state = State.NotStarted;
                
                // The bubble's authored text becomes the message, and the field is cleared so
                // typing can rebuild it letter by letter.
                message = textBubble.text.text;
                textBubble.text.text = "";
                // Resets the delay so each run starts at normal speed even if an earlier press
                // switched it to the fast value.
                _letterPopDuration = letterPopDuration;
                  
                textBubble.gameObject.SetActive(true);
                textBubble.popupAnim.DOPlay();
                
                foreach (var baseCar in PlayScreen.carInstance) {
                    triggered = true;
                    if (turnOffControlsDuringText) {
                        foreach(var t in playScreenOpt)
                            t.setControlsActive(false, false, false);
                    }
                    
                    // Kept so closePopup can stop the braking routine.
                    breakCorOpt = F.some(StartCoroutine(baseCar.body.breakRoutineV2(breakingDuration)));
                    // State becomes Ongoing only when typing starts after the braking delay. While
                    // braking, the state is NotStarted, so a press neither speeds up typing nor
                    // closes the bubble.
                    ASync.WithDelay(breakingDuration, () => {
                        state = State.Ongoing;
                        StartCoroutine(typeText(() => {
                            closePopup();
                        }));
                    }, this, TimeScale.Unity);
                }
            }
        }

        public void Update() {
            if (!textBubble.gameObject.activeSelf) return;
            
            // Example with the defaults: a press while Ongoing cuts the per-letter delay from 0.1
            // s to 0.005 s, and a press after FinishedTyping closes the bubble if closeOnClick is
            // set.
            if (Pointer.isDown) {
                if (state == State.Ongoing) {
                    state = State.OngoingFast;
                    _letterPopDuration = letterPopFastDuration;
                } else if (state == State.FinishedTyping) {
                    if (closeOnClick)
                        closePopup();
                }
            }
        }

        /// <summary>
        /// Switches this object's collider into trigger mode in the editor so that it raises
        /// OnTriggerEnter2D.
        /// </summary>
        public void OnValidate() {
            var collider2D = GetComponent<Collider2D>();
            if (!collider2D.isTrigger) {
                collider2D.isTrigger = true;
                Log.d.info($"Turning collider of {name} into trigger, as it is required by {nameof(TextBubbleOnTrigger)} script!");
            }
        }
  }
}

/*
 * Runs a rate-the-game prompt with an animated mascot, gated by accumulated play time and a
 * persisted completed flag. init() sets up the persisted values once, and the config overload adds
 * the dialog factory and, once the rate link arrives, builds the speech windows and click
 * handling. show() slides the mascot and a small speech bubble in; a click on either opens a
 * question chain that leads to the store link or a feedback form, then a thank-you dialog. Every
 * dialog's close action is hide(), which slides the mascot out and resets the state so show() can
 * run again.
 */
using System;
using Assets.Code.Configuration;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using DG.Tweening;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Screens
{
    public class RateUs : MonoBehaviour
    {
        [SerializeField] private GameObject mascot;
        [SerializeField] private Animator mascotAnimator;

        [SerializeField] private Transform mascotPosSmall;
        [SerializeField] private Transform mascotPosBig;
        [SerializeField] private RectTransform dialogPosSmall;
        /// <summary>
        /// Last trigger sent to the animator, replayed by moveCarToBig after the mascot arrives at
        /// its big position.
        /// </summary>
        private string lastTrigger = "";

        private Dialog.FloatingWindow mascotInfoWindow;
        private Dialog.FloatingWindow mascotInfoWindow2;
        /// <summary>
        /// True from a successful show() until hide2(); it blocks a second show() and makes hide()
        /// a no-op while false.
        /// </summary>
        private bool isActive;
        private bool inited;
        /// <summary>
        /// Set only in onCfgLoad; while false, show() returns without doing anything.
        /// </summary>
        private bool cfgLoaded;

        private GameConfigCommon gameConfig;
        private LazyVal<DialogFactory> dialogFactory;

        /// <summary>
        /// Accumulated play time across sessions, persisted under TOTAL_TIME and rewritten every 60
        /// seconds from Start.
        /// </summary>
        private PrefVal<Duration> totalTime;
        /// <summary>
        /// Stored total at init, so adding Time.time (seconds since startup) gives the running
        /// total for this session.
        /// </summary>
        private Duration beginTime;
        private Duration rateUsDelay;
        /// <summary>
        /// Persisted flag set once the player answers the first question either way; show() then
        /// stays quiet unless forced.
        /// </summary>
        private PrefVal<bool> completed;

        private const float DELAY_BETWEEN_MASCOT_INFOS = 0.7f;

        private string rateUrl;

        private const string TOTAL_TIME = "total-time-v2";
        private const string RATE_US_COMPLETED = "rate-us-completed";

        private const string MASCOT_ANIM_TALK = "talk";
        private const string MASCOT_ANIM_JUMP = "jump";
        private const string MASCOT_ANIM_SCALE = "scale";
        private const string MASCOT_ANIM_EYES = "eyes";
        private const string MASCOT_ANIM_SAD = "sad";


        /// <summary>
        /// Shared close handler for every dialog in the chain; it calls hide().
        /// </summary>
        private ModalDialog.ButtonAction closeAction;

        public void Start()
        {
            init();

            // Periodically persists the running total, so at most about a minute of play is lost
            // if the app stops.
            ASync.EveryXSeconds(60, () =>
            {
                var total = getTotalPlayTime();
                totalTime.value = total;

                return true;
            });
        }

        private Duration getTotalPlayTime()
        {
            // Example: 3000 s stored from earlier sessions and Time.time of 120 s give 3120 s.
            return beginTime + Duration.fromSeconds(Time.time);
        }

        public void init()
        {
            // Start, both init overloads, show and hide all call this, so the guard makes the
            // setup run once.
            if (inited) return;

            inited = true;

            closeAction = new ModalDialog.BA_Code(hide);
            totalTime = PrefVal.player.duration(TOTAL_TIME, new Duration(0));
            completed = PrefVal.player.boolean(RATE_US_COMPLETED, false);
            beginTime = totalTime.value;

            // The object is switched on only while the eye-blink timer is registered against it,
            // then switched off so the prompt starts hidden.
            gameObject.SetActive(true);

            ASync.EveryXSeconds(8, gameObject, () =>
            {
                mascotAnimator.SetTrigger(MascotTriggers.eyes.ToString());
                return true;
            });

            gameObject.SetActive(false);

            // Puts the mascot and all of its children on the UI layer.
            mascot.setLayerRecursively((int) unity_setting_handles.Layers.UI);
            mascot.SetActive(false);
        }

        public void init(Future<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfig, LazyVal<DialogFactory> dialogFactory)
        {
            // Stored before init() so the factory is present when the config callback builds
            // windows.
            this.dialogFactory = dialogFactory;
            init();

            lorvarelConfig.onComplete(new Act<LORVARELConfig>(lorvarelCfg =>
            {
                // With no rate link, onCfgLoad never runs, cfgLoaded stays false and show() never
                // displays the prompt.
                if (string.IsNullOrEmpty(lorvarelCfg.links.rate)) return;

                this.rateUrl = lorvarelCfg.links.rate;

                this.gameConfig = gameConfig;
                // Exceptions from onCfgLoad are caught and logged, not thrown into the future's
                // callback.
                foreach (var e in F.doTry(onCfgLoad).exception) Log.d.error(e);
            }));
        }

        /// <summary>
        /// Builds both speech windows and wires clicks on the small mascot spot and the small
        /// bubble into one stream. A click counts only while the small bubble is active;
        /// moveCarToBig deactivates it, so repeated clicks cannot open the question twice.
        /// </summary>
        private void onCfgLoad()
        {
            cfgLoaded = true;
            rateUsDelay = gameConfig.rateUs.delayTime;
            mascotInfoWindow = makeMascotInfoWindow("Hello");
            mascotInfoWindow2 = makeMascotInfoWindow("Do you like this game?");

            // The invisible receivers give these areas a click target without drawing anything.
            mascotPosSmall.gameObject.EnsureComponent<InvisibleUIClickEventsReceiver>();
            dialogPosSmall.gameObject.EnsureComponent<InvisibleUIClickEventsReceiver>();

            ObservableOps.join(
                mascotPosSmall.gameObject.uiClick(), 
                dialogPosSmall.gameObject.uiClick()
            ).subscribe(gameObject, _ =>
            {
                if (dialogPosSmall.gameObject.activeSelf)
                {
                    moveCarToBig();
                    askDoYouLike();
                }
            });

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Creates a pooled floating window with the text, stretched to fill dialogPosSmall through
        /// 0..1 anchors and zero offset and size, and left inactive for show() and animateIn to
        /// toggle.
        /// </summary>
        private Dialog.FloatingWindow makeMascotInfoWindow(string text)
        {
            var window = Dialog.FloatingWindow.create(text, dialogFactory.strict.pool);

            var infoWindow = window.gameObject;
            var infoRect = infoWindow.GetComponent<RectTransform>();

            infoRect.SetParent(dialogPosSmall, false);
            infoRect.anchorMin = Vector2.zero;
            infoRect.anchorMax = Vector2.one;
            infoRect.anchoredPosition = Vector2.zero;
            infoRect.sizeDelta = Vector2.zero;

            infoWindow.SetActive(false);

            return window;
        }

        /// <summary>
        /// Hides the small bubble, then, unless the mascot is already under mascotPosBig, slides it
        /// to local x -400 over 0.5 s, reparents it keeping that local x, and slides it to 0. The
        /// final callback replays lastTrigger: askDoYouLike sets "talk" right after this call, so
        /// "talk" fires again once the mascot arrives, about 1 s later.
        /// </summary>
        private void moveCarToBig()
        {
            dialogPosSmall.gameObject.SetActive(false);

            if (mascot.transform.parent == mascotPosBig) return;

            DOTween.Sequence()
                .Append(mascot.transform.DOLocalMoveX(-400, 0.5f))
                .AppendCallback(() => mascot.transform.SetParent(mascotPosBig, false))
                .Append(mascot.transform.DOLocalMoveX(0, 0.5f))
                .AppendCallback(() => mascotAnimator.SetTrigger(lastTrigger));
        }

        /// <summary>
        /// Remember the trigger so a pending move can replay it.
        /// </summary>
        private void runMascotAnimation(string animation)
        {
            lastTrigger = animation;
            mascotAnimator.SetTrigger(animation);
        }

        /// <summary>
        /// Yes leads to the rating question, No leads to the feedback form, and closing hides the
        /// prompt.
        /// </summary>
        private void askDoYouLike()
        {
            runMascotAnimation(MASCOT_ANIM_TALK);

            dialogFactory.strict.createQuestion("Do you like this game?",
                new ModalDialog.ButtonData("Yes", ModalDialog.ButtonType.POSITIVE, new ModalDialog.BA_Code(askWannaRate)),
                new ModalDialog.ButtonData("No", ModalDialog.ButtonType.NEGATIVE, new ModalDialog.BA_Code(showForm)),
                closeAction
            );
        }

        private void askWannaRate()
        {
            // Answering Yes here already marks the prompt completed, even if the player then
            // declines to rate.
            dialogCompleted();

            runMascotAnimation(MASCOT_ANIM_JUMP);

            dialogFactory.strict.createQuestion("Do you want to rate this game?",
                new ModalDialog.ButtonData("Yes", ModalDialog.ButtonType.POSITIVE, new ModalDialog.BA_Code(showStore)),
                new ModalDialog.ButtonData("No", ModalDialog.ButtonType.NEGATIVE, closeAction),

                closeAction
            );
        }

        /// <summary>
        /// Marks completion, then asks for free text; Close hides the prompt, Submit passes the
        /// typed text to sendForm.
        /// </summary>
        private void showForm()
        {
            dialogCompleted();

            runMascotAnimation(MASCOT_ANIM_SAD);

            ModalInputDialog.runInput(
                "Where can we improve?",
                "Write all your thoughts here...",
                F.these(
                    new ModalInputDialog.ButtonData(new ModalDialog.ButtonCommonData("Close", ModalDialog.ButtonType.NEGATIVE), _ => closeAction),
                    new ModalInputDialog.ButtonData(new ModalDialog.ButtonCommonData("Submit", ModalDialog.ButtonType.POSITIVE), formText => new ModalDialog.BA_Code(() => sendForm(formText)))
                ),
                dialogFactory.strict.pool,
                closeAction
            );
        }

        /// <summary>
        /// Opens the rate link, then after a delay of 1 marks completion and shows the thank-you
        /// dialog.
        /// </summary>
        private void showStore()
        {
            Application.OpenURL(rateUrl);

            ASync.WithDelay(1, showSentRating);
        }

        /// <summary>
        /// Single-button thank-you dialog whose button and close both hide the prompt.
        /// </summary>
        private void createThanksDialog()
        {
            runMascotAnimation(MASCOT_ANIM_SCALE);

            ModalDialog.run(
                "Thank you!",
                new ModalDialog.ButtonData("Close", ModalDialog.ButtonType.POSITIVE, closeAction).thiz().t<ModalDialog.ButtonData>(),
                dialogFactory.strict.pool,
                closeAction,
                false
            );
        }

        private void sendForm(string text)
        {
            // Ensures the mascot sits in its big position before the thank-you dialog appears.
            moveCarToBig();
            dialogCompleted();

            // Text that is only whitespace trims to empty and is not sent, but the thanks still
            // appear. Example: "  slow menus " is sent as "[appName] slow menus".
            text = text.Trim();
            if (text.Length > 0)
            {
                var form = new WWWForm();
                form.AddField("auth_key", "FEEDBACK_AUTH_KEY");
                form.AddField("client_id", LORVARELGameAnalytics.clientId.value);
                form.AddField("data", $"[{LORVARELSettings.appName}] {text}");
                // Fire-and-forget request: its result is never read, so the thank-you dialog shows
                // whether or not it succeeds.
                new WWW("http://feedback.example:9000/feedback/create", form).forSideEffects();
            }

            createThanksDialog();
        }

        private void showSentRating()
        {
            dialogCompleted();
            createThanksDialog();
        }

        private void dialogCompleted()
        {
            completed.value = true;
        }

        /// <summary>
        /// Order of checks: config loaded, not already active, then, unless forced, enough play
        /// time and not completed. Example: a delay of 600 s with 450 s played returns silently;
        /// forceShow skips both of the last two checks. Any exception is logged and followed by
        /// hide().
        /// </summary>
        public void show(bool forceShow = false)
        {
            try
            {
                init();

                if (!cfgLoaded)
                {
                    if (Log.d.isDebug())
                        Log.d.debug($"{nameof(RateUs)}#{nameof(show)}({nameof(forceShow)}={forceShow}) " +
                                    $"returning because config is not loaded yet.");
                    return;
                }

                if (isActive)
                {
                    if (Log.d.isDebug())
                        Log.d.debug($"{nameof(RateUs)}#{nameof(show)}({nameof(forceShow)}={forceShow}) " +
                                    $"returning because it is already active.");
                    return;
                }

                if (!forceShow)
                {
                    if (getTotalPlayTime() < rateUsDelay) return;
                    if (completed.value) return;
                }

                isActive = true;

                gameObject.SetActive(true);

                // set positions
                mascot.transform.localPosition = Vector3.zero;
                // Reparenting with worldPositionStays false keeps the zeroed local position, so
                // the mascot lands exactly on mascotPosSmall.
                mascot.transform.SetParent(mascotPosSmall, false);

                mascot.SetActive(true);
                dialogPosSmall.gameObject.SetActive(true);
                // The first window's text shows first; animateIn swaps it for the second.
                mascotInfoWindow.gameObject.SetActive(true);
                mascotInfoWindow2.gameObject.SetActive(false);

                animateIn();
            }
            catch (Exception ex)
            {
                Log.d.error(ex);
                hide();
            }
        }

        /// <summary>
        /// Mascot slides in from local x -300 over 0.3 s, then the bubble bounces from scale 0 to 1
        /// over 0.5 s. After a 0.7 s pause the windows swap and the bubble bounces in again over
        /// 0.5 s, about 2 s in total.
        /// </summary>
        private void animateIn()
        {
            dialogPosSmall.transform.localScale = Vector3.zero;

            DOTween.Sequence()
                .Append(
                    DOTween.Sequence()
                        .Append(
                            mascot.transform.DOLocalMoveX(-300, 0.3f).From()
                        )
                        .Append(
                            dialogPosSmall.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce)
                        )
                )
                .AppendInterval(DELAY_BETWEEN_MASCOT_INFOS)
                .AppendCallback(() =>
                {
                    mascotInfoWindow.gameObject.SetActive(false);
                    mascotInfoWindow2.gameObject.SetActive(true);
                    dialogPosSmall.transform.localScale = Vector3.zero;
                })
                .Append(
                    DOTween.To(() => Vector3.zero, v => dialogPosSmall.transform.localScale = v, Vector3.one, 0.5f)
                        .SetEase(Ease.OutBounce)
                )
                ;
        }

        /// <summary>
        /// If the mascot moved to the big position, it slides out to x -400 over 0.5 s before hide2
        /// runs; otherwise hide2 runs at once.
        /// </summary>
        public void hide()
        {
            try
            {
                init();

                if (!isActive) return;

                if (mascot.transform.parent == mascotPosBig)
                {
                    mascot.transform.DOLocalMoveX(-400, 0.5f).OnComplete(hide2);
                }
                else
                {
                    hide2();
                }
            }
            catch (Exception ex)
            {
                Log.d.error(ex);
            }
        }

        /// <summary>
        /// Clears isActive and turns everything off, which lets the next show() run again.
        /// </summary>
        private void hide2()
        {
            isActive = false;
            mascot.SetActive(false);
            mascotInfoWindow.gameObject.SetActive(false);
            mascotInfoWindow2.gameObject.SetActive(false);
            dialogPosSmall.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}

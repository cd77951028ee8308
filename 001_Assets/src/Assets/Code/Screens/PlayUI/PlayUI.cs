/*
 * Builds the in-game play overlay: a pause button that stops time and animates a pause panel in
 * and out, trick pop-ups driven by car events, visuals tied to controller actions, and buttons
 * that answer both pointer and gamepad input. PlayUI only holds serialized scene references. Its
 * nested abstract Init wires them up in its constructor through reactive subscriptions bound to
 * the PlayUI's game object. Pause state lives in an RxRef, and the pause and resume methods check
 * it first, so calling them in the wrong state does nothing. PlayUIButton merges pointer events
 * with PlayerActions polled every frame into one set of down, up and click streams.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Components.Controller;
using DG.Tweening;
using InControl;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.gradient;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Assets.Code.Screens.Bindings;
using Assets.Code.Utils;

namespace Assets.Code.Screens.PlayUI {
  public abstract class PlayUI : MonoBehaviour {
    /** State of a play UI. **/
    public enum PauseState : byte {
      PLAYING, PAUSED
    }

    public enum ButtonState : byte {
      Disabled, DisabledWithVisuals, Enabled
    }

    /// <summary>
    /// When this option holds a binding, the Init constructor either styles and wires the trick
    /// animations or hides their container.
    /// </summary>
    [SerializeField, NotNull] TricksBindingOption tricksBindingOpt;

    #pragma warning disable 649
    [SerializeField, NotNull, FormerlySerializedAs("pauseButton")] 
    UIClickForwarder _pauseButton;

    [SerializeField, NotNull, Help(HelpType.Info, "Game objects that are shown when actions are on and controller is connected.")] 
    Image[] controllerActionImages;

    [SerializeField, NotNull, Help(HelpType.Info, "Game objects that are shown when actions are on.")] 
    GameObject[] actionGOs;

    /// <summary>
    /// Played on every pause-button click, including clicks that unpause, because that click
    /// toggles.
    /// </summary>
    [SerializeField, NotNull] SoundInfoOption soundOnPause;
    /// <summary>
    /// Played only when the game is resumed from the panel's close, resume or tint controls, not
    /// when restart or home resumes it.
    /// </summary>
    [SerializeField, NotNull] SoundInfoOption soundOnResume;
    #pragma warning restore 649

    /// <summary>
    /// Subclasses read pauseState and carInput and may call resume. Dispose only disposes the
    /// tracker; the subscriptions made here are bound to the PlayUI game object instead.
    /// </summary>
    public abstract class Init : IDisposable {
      public readonly PlayUI backing;
      protected readonly UIClickForwarder pauseButton;
      readonly PausePanelBinding pausePanel;

      public virtual CarInput carInput { get { return _carInput; } }
      /// <summary>
      /// Starts with no drive mode; subclasses expose or replace it through the virtual carInput.
      /// </summary>
      protected CarInput _carInput = new CarInput(BaseCar.DriveMode.Nothing, 0);
      protected readonly RxRef<PauseState> _pauseState = new RxRef<PauseState>(PauseState.PLAYING);
      public IRxVal<PauseState> pauseState { get { return _pauseState; } }

      protected GameObject pauseButtonGO { get { return backing._pauseButton.gameObject; } }

      /// <summary>
      /// Active while paused. After an animated resume it is switched off only when the closing
      /// tween finishes.
      /// </summary>
      readonly TimeScaleMultiplier stopTime = TimeScaleMultiplier.a(0, false);

      protected readonly DisposableTracker tracker = new DisposableTracker();

      public PlayUIButton restart { get; }
      public UIClickForwarder home { get; }
      /// <summary>
      /// The panel's resting alpha and position, read in the constructor before anything animates.
      /// animatePause tweens between these and zero alpha or the pause button's position.
      /// </summary>
      readonly float pauseTintAlpha;
      readonly Vector3 pausePanelPos;

      protected Init(
        PlayUI backing, BaseCar car, UnityOptionGraphicStyle graphicStyleOpt, PausePanelBinding pausePanel,
        IRxVal<ButtonState> actionsEnabled
      ) {
        this.backing = backing;
        this.pausePanel = pausePanel;
        this.pauseButton = backing._pauseButton;
        // Hidden until pause() turns it on.
        pausePanel.gameObject.SetActive(false);

        pauseTintAlpha = pausePanel.tint.color.a;
        pausePanelPos = pausePanel.panel.position;

        ControllerUIHelpers.enableImages(backing.gameObject, actionsEnabled, backing.controllerActionImages);
        actionsEnabled.subscribe(backing.gameObject, state => {
          foreach (var g in backing.actionGOs) g.SetActive(state.visualsEnabled());
        });

        // Fires from the restart object in the pause panel or from the reset player action.
        restart = new PlayUIButton(
          backing, new[] { pausePanel.restart.gameObject }, new[] { InputController.playerActions.reset }
        );

        backing._pauseButton.onClick.subscribe(backing.gameObject, _ => {
          backing.soundOnPause.value.playIfSet();
          togglePause();
        });
        
        home = pausePanel.home;

        // The close button is optional; without it an empty stream is used. Its clicks are merged
        // with resume and tint clicks, so tapping the dimmed background also resumes.
        pausePanel.close.value.fold(
          () => Observable<Unit>.empty, 
          close => close.onClick
        ).joinAll(new[] { pausePanel.resume.onClick, pausePanel.tintClickForwarder.onClick })
          .subscribe(
            backing.gameObject,
            // Resume game but animate pause buttons fading out first
            _ => {
              backing.soundOnResume.value.playIfSet();
              resume(true);
            }
          );
        
        // Resume game without animation if we are restarting or leaving
        restart.onClick
          .join(home.onClick)
          .subscribe(backing.gameObject, _ => resume(false));

        // The option loop runs at most once.
        foreach (var tricks in backing.tricksBindingOpt.value) {
          // Without a graphic style the whole trick container is hidden and no flip or wheelie
          // subscriptions are made.
          if (graphicStyleOpt.value.isSome) {
            var graphicStyle = graphicStyleOpt.value.get;
            styleGameObjectWithGradientAndOutline(tricks.backFlipAnim.iconAnim.gameObject, graphicStyle);
            styleGameObjectWithGradientAndOutline(tricks.backFlipAnim.textGraphic.gameObject, graphicStyle);
            
            styleGameObjectWithGradientAndOutline(tricks.frontFlipAnim.iconAnim.gameObject, graphicStyle);
            styleGameObjectWithGradientAndOutline(tricks.frontFlipAnim.textGraphic.gameObject, graphicStyle);
            
            styleGameObjectWithGradientAndOutline(tricks.wheelieAnim.gameObject, graphicStyle);

            // Only cars with wheels report flips and wheelies, so other cars get styled but silent
            // trick UI.
            foreach (var carWithWheels in F.opt(car as BaseCarWithWheels)) {
              carWithWheels.flipPerformed.subscribe(backing.gameObject, t => {
                if (t._1) { // backward
                  tricks.backFlipAnim.runAnimations();
                  tricks.backFlipSound.playIfSet();
                }
                else { //forward
                  tricks.frontFlipAnim.runAnimations();
                  tricks.frontFlipSound.playIfSet();
                }
              });
              carWithWheels.wheelieState.subscribe(backing.gameObject, state => {
                // BACK and FRONT show the wheelie animation and restart its tweens from the start;
                // any other state hides it.
                if (state == BaseCar.WheelieState.BACK || state == BaseCar.WheelieState.FRONT) {
                  tricks.wheelieAnim.gameObject.SetActive(true);
                  tricks.wheelieAnim.DORestart();
                  tricks.wheelieSound.playIfSet();
                }
                else {
                  tricks.wheelieAnim.gameObject.SetActive(false);
                }
              });
            }

          }
          else {
            tricks.container.SetActive(false);
          }
        }
      }

      /// <summary>
      /// Reuses the gradient and outline components if present, otherwise adds them. Distance 5,5
      /// and count 20 are fixed for every styled object.
      /// </summary>
      static void styleGameObjectWithGradientAndOutline(GameObject go, GraphicStyle tricksGraphicsStyle) {
        var gradient = go.EnsureComponent<GradientMultiply>();
        gradient.topColor = tricksGraphicsStyle.graphicColor;
        gradient.bottomColor = tricksGraphicsStyle.gradientColor;

        var outline = go.EnsureComponent<SuperOutline>();
        outline.effectDistance = new Vector2(5, 5);
        outline.count = 20;
        outline.effectColor = tricksGraphicsStyle.outlineColor;
      }

      /// <summary>
      /// Returns None when there is no tilt prefab. Otherwise the instance goes first under
      /// uiPositionTransform, so later siblings draw over it. The left and right actions drive its
      /// two buttons, and the buttons and images follow tiltEnabled.
      /// </summary>
      protected static Option<DualButtonModule.Init> createTilt(
        MonoBehaviour backing, DualButtonOption tiltPrefab,
        IRxVal<ButtonState> tiltEnabled, Fn<bool> tiltActive, Transform uiPositionTransform
      ) {
        var backing_ = tiltPrefab.value.map(module => {
          var instance = Object.Instantiate(module, uiPositionTransform);
          instance.transform.SetAsFirstSibling();
          return instance;
        });

        var ret = backing_.fold(
          () => Option<DualButtonModule.Init>.None,
          module => new DualButtonModule.Init(
            backing, module, new[] { InputController.playerActions.left },
            new[] { InputController.playerActions.right }, tiltActive
          ).some()
        );

        foreach (var tiltInit in ret)
          ControllerUIHelpers.enableImages(backing.gameObject, tiltEnabled, tiltInit.backing.controllerTiltImages);

        foreach (var tiltInit in ret) {
          tiltEnabled.subscribe(
            backing.gameObject,
            state => tiltInit.enableButtons(state.isEnabled())
          );
        }

        return ret;
      }

      public void Dispose() => tracker.Dispose();

      /// <summary>
      /// Back toggles pause and always reports true.
      /// </summary>
      public virtual bool handleBack() {
        togglePause();
        return true;
      }

      public virtual void completedLevel(float totalTime) {}

      /// <summary>
      /// Only two states exist, so exactly one branch runs.
      /// </summary>
      void togglePause() {
        if (_pauseState.value == PauseState.PAUSED) resume(true);
        else if (_pauseState.value == PauseState.PLAYING) pause();
      }

      void pause() {
        if (_pauseState.value != PauseState.PLAYING) return;
        _pauseState.value = PauseState.PAUSED;

        TestingShortcuts.playUiEnabled = true;

        stopTime.active = true;
        pausePanel.gameObject.SetActive(true);
        // Time is already stopped here, so every tween in animatePause uses SetUpdate(true) to run
        // on unscaled time.
        animatePause(true, F.none<Action>());
      }

      protected void resume(bool animate) {
        if (_pauseState.value != PauseState.PAUSED) return;
        _pauseState.value = PauseState.PLAYING;

        // Animated: time stays stopped until the scale tween's completion callback. Not animated:
        // the panel hides and time resumes at once.
        if (animate) animatePause(false, F.some<Action>(() => this.stopTime.active = false));
        else {
          pausePanel.gameObject.SetActive(false);
          stopTime.active = false;
        }
      }

      /// <summary>
      /// Re-activates the panel even when animating out so the tweens are visible. In: tint fades 0
      /// to pauseTintAlpha over 0.15s, and the panel moves from the pause button to pausePanelPos
      /// while scaling 0 to 1 over 0.2s. Out reverses these. The callback runs when the scale tween
      /// completes.
      /// </summary>
      void animatePause(bool animateIn, Option<Action> onAnimationComplete) {
        pausePanel.gameObject.SetActive(true);

        var pausePos = backing._pauseButton.transform.position;

        // Fade out background
        pausePanel.tint.gameObject.SetActive(true);
        // Sets the start alpha explicitly, so the fade does not begin from whatever value a
        // previous fade left.
        pausePanel.tint.applyAlpha(animateIn ? 0f : pauseTintAlpha);
        // On completion the tint stays active only after a fade-in.
        pausePanel.tint.DOFade(animateIn ? pauseTintAlpha : 0f, 0.15f)
          .SetUpdate(true)
          .OnComplete(() => pausePanel.tint.gameObject.SetActive(animateIn));

        // Move panel from button pos to center
        pausePanel.panel.position = animateIn ? pausePos : pausePanelPos;
        pausePanel.panel.DOMove(animateIn ? pausePanelPos : pausePos, 0.2f)
          .SetUpdate(true)
          .SetEase(Ease.InOutQuad);

        // Scale up panel
        pausePanel.panel.localScale = animateIn ? Vector3.zero : Vector3.one;
        pausePanel.panel.DOScale(animateIn ? 1 : 0, 0.2f)
          .SetUpdate(true)
          .SetEase(Ease.InOutQuad)
          .OnComplete(() => {
            // Deactivates the panel only after an outgoing animation, then runs the optional
            // callback.
            if (!animateIn) pausePanel.gameObject.SetActive(false);
            foreach (var action in onAnimationComplete) action();
          });
      }
    }

    /// <summary>
    /// Turns a set of UI objects plus polled inputs into merged down, up and click streams, and
    /// reflects controller presses on their scale and rotation effects.
    /// </summary>
    public class PlayUIButton {
      /// <summary>
      /// One entry per object, empty where the object lacks that component.
      /// </summary>
      readonly ImmutableList<Option<UIDownScaleWithSound>> uiDownScales;
      readonly ImmutableList<Option<UIRotation>> uiRotations;
      readonly ImmutableList<UIDownUpForwarder> downUpForwarders;
      /// <summary>
      /// Re-read every frame, so assigning a new list takes effect on the next poll.
      /// </summary>
      public IList<PlayerAction> actions;
      readonly Fn<bool> isActive;

      public PlayUIButton(
        MonoBehaviour mono, ICollection<GameObject> objects, IList<PlayerAction> actions,
        IList<Fn<bool>> others = null, Fn<bool> isActive = null
      ) {
        this.actions = actions;
        // With no predicate the button is always active.
        isActive = isActive ?? (() => true);
        this.isActive = isActive;
        // Extra predicates that count as a press, checked alongside the actions.
        if (others == null) others = ImmutableList<Fn<bool>>.Empty;

        var onControllerUp = new Subject<Unit>();
        var onControllerDown = new Subject<Unit>();
        {
          downUpForwarders = objects.Select(go => go.EnsureComponent<UIDownUpForwarder>()).ToImmutableList();
          var downs = downUpForwarders.Select(forwarder => forwarder.onDown).ToList();
          // Downs and clicks are dropped while inactive, but ups are not filtered, so a release is
          // still seen.
          var onPointerDown = downs.joinAll().filter(_ => isActive());

          var ups = downUpForwarders.Select(go => go.onUp).ToList();
          var onPointerUp = ups.joinAll();

          var clicks = objects.Select(go => go.EnsureComponent<UIClickForwarder>().onClick).ToList();
          var onPointerClick = clicks.joinAll().filter(_ => isActive());

          uiDownScales =
            objects.Select(go => F.opt(go.GetComponent<UIDownScaleWithSound>())).ToImmutableList();
          uiRotations =
            objects.Select(go => F.opt(go.GetComponent<UIRotation>())).ToImmutableList();

          onUp = onPointerUp.join(onControllerUp);
          onDown = onPointerDown.join(onControllerDown);
          // A controller release counts as a click. If isActive turns false while a controller
          // input is held, the next frame reports a release and fires onUp and onClick.
          onClick = onPointerClick.join(onControllerUp);
        }

        // Edge detection: only a change between pressed and released pushes an event, so holding
        // an input does not repeat onDown.
        ASync.EveryFrame(
          mono,
          () => {
            // Pressed when active and any action or any extra predicate is true.
            var curDown = isActive() && (this.actions.anyGCFree(a => (bool) a) || others.anyGCFree(a => a()));
            if (curDown) {
              if (!isControllerDown) {
                onControllerDown.push(F.unit);
                isControllerDown = true;
                simulateUITouch(isControllerDown);
              }
            }
            else {
              if (isControllerDown) {
                onControllerUp.push(F.unit);
                isControllerDown = false;
                simulateUITouch(isControllerDown);
              }
            }

            return true;
          }
        );
      }

      public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> onUp;
      public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> onDown;
      public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> onClick;
      bool isControllerDown;

      /// <summary>
      /// True while any pointer forwarder or the controller is held, and always false while
      /// inactive.
      /// </summary>
      public bool isDown { get { return isActive() && (downUpForwarders.anyGCFree(f => f.isDown) || isControllerDown); } }

      /// <summary>
      /// Mirrors a controller press or release onto down-scale and rotation components. Objects
      /// without them, or whose component is disabled or inactive, are skipped.
      /// </summary>
      void simulateUITouch(bool isDown) {
        foreach (var scaler in uiDownScales)
          foreach (var downScaleWithSound in scaler)
            if (downScaleWithSound.isActiveAndEnabled) {
              if (isDown) downScaleWithSound.pointerDown();
              else downScaleWithSound.pointerUp();
            }

        foreach (var rotation in uiRotations)
          foreach (var r in rotation)
            if (r.isActiveAndEnabled)
              r.rotate = isDown;
      }
    }
  }
}

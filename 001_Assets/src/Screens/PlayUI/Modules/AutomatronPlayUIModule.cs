/*
 * Toggles a car between its normal and transformed state from the play screen. A button press or
 * bound input action flips a reactive flag, and one subscription to that flag swaps sprite
 * objects, body mass, button visuals, the audio clip and the transformation animation. The nested
 * Init does all of this wiring and attaches its per-frame handler to the onUpdate event, which
 * Update raises each frame; disposing Init detaches that handler. With the timed settings variant,
 * the per-frame handler fills the progress and cooldown images and turns the car back when the
 * duration runs out. With the other variant, an extra button turns it back, and presses are only
 * limited by transformDelay.
 */
using System;
using System.Linq;
using Assets.Code.CarVisuals;
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Projectiles;
using Assets.Code.Transformers;
using AdvancedInspector;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using InControl;
using JetBrains.Annotations;
using Assets.modules.module_sounds;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.TLPLib.Extensions.IEnumerableExts;
using static com.beltelor.TLPLib.Functional.F;
using static com.beltelor.TLPLib.Reactive.ObservableOps;
using static Assets.modules.module_sounds.SoundInfoExts;

namespace Assets.Code.Screens.PlayUI.Modules {
  public class AutomatronPlayUIModule : MonoBehaviour, IMB_Update {
    [SerializeField, NotNull]
    private SeekingProjectileUIModule seekingProjectileUiModule;
    
    [SerializeField, NotNull] private UIClickForwarder _transformButton;
    [SerializeField, NotNull] private GameObject _transformButtonVisuals;
    
    /// <summary>
    /// The left value selects timed mode; the right value is an extra clickable object that also
    /// fires the toggle and is shown only while transformed.
    /// </summary>
    [SerializeField, NotNull, Help(
      HelpType.Info, "Transformation with cooldown or button to transform back."
    )] private EitherTransformationSettings _transformationSettings;
    
    /// <summary>
    /// Replaces the body mass while transformed; reverting restores the mass read when Init was
    /// built.
    /// </summary>
    [SerializeField] private float transformedMass = 2f;
    
    /// <summary>
    /// Seconds to wait before swapping sprite objects, used only for animated changes.
    /// </summary>
    [SerializeField] private float swapAnimationDelay;
    
    /// <summary>
    /// Minimum gap in seconds between accepted presses; shouldTransform checks it only when there
    /// is no timed mode.
    /// </summary>
    [SerializeField] private float transformDelay;
    
    [SerializeField] private SoundInfo transformationSound;
    /// <summary>
    /// Played at Init and whenever the car is untransformed; the transformed state clears the clip.
    /// </summary>
    [SerializeField] private AudioClip carAudio;
    
    event Action onUpdate;

    public void Update() {
      onUpdate?.Invoke();
    }

    /// <summary>
    /// Duration and cooldown are in seconds and are compared against differences of Time.time.
    /// </summary>
    [Serializable]
    class TimedTransformation {
      [SerializeField] private Image _transformationProgressImage;
      [SerializeField] private Image _transformationCooldownImage;
      public Image transformationProgressImage => _transformationProgressImage;
      public Image transformationCooldownImage => _transformationCooldownImage;
      
      [SerializeField] private float _transformationDuration = 10f;
      [SerializeField] private float _transformationCooldown = 5f;
      public float transformationDuration => _transformationDuration;
      public float transformationCooldown => _transformationCooldown;
    }

    /// <summary>
    /// A concrete non-generic subclass, so Unity can serialize the generic either type.
    /// </summary>
    [Serializable] class EitherTransformationSettings : UnityEither<TimedTransformation, UIClickForwarder> { }

    public UIClickForwarder transformButton => _transformButton;

    public class Init : IDisposable {
      /// <summary>
      /// Some only when the settings hold the left value; every timed-mode branch depends on this.
      /// </summary>
      private readonly Option<TimedTransformation> timedTransformation;

      private readonly DisposableTracker dt = new DisposableTracker();

      private readonly IRxRef<bool> _transformed = new RxRef<bool>(false);
      public IRxVal<bool> transformed => _transformed;

      /// <summary>
      /// Time.time when the car last reverted in timed mode; None while transformed.
      /// </summary>
      private Option<float> transformCooldownStartTime;
      /// <summary>
      /// Time.time when the current timed transformation began; None while untransformed.
      /// </summary>
      private Option<float> transformationEndStartTime;

      public Init(
        AutomatronPlayUIModule backing,
        TransformingModule transformingModule,
        CarSeekingProjectileBinding carSeekingProjectileBinding,
        StandardPlayUIBase.StandardPlayUIBaseParameters parameters,
        Camera mainCamera,
        Val<bool> actionsActive,
        PlayerAction transformPlayerAction, PlayScreen.EnableMovementControls enableMovementControlsFn
      ) {
        timedTransformation = backing._transformationSettings.value.leftValue;

        backing.onUpdate += onUpdate;
        // Tracked in dt so Dispose removes the handler added just above.
        dt.track(new Subscription(() => {
          if(Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
          backing.onUpdate -= onUpdate;
        }));

        var car = parameters.car;

        // A local captured and updated by the press lambda; since it starts at Time.time, the
        // first press must come strictly later.
        var nextTransformationTime = Time.time;

        var sps = car.GetComponentsInChildren<TransformingSprite>();

        var spInit = new SeekingProjectileUIModule.Init(
          backing.seekingProjectileUiModule, carSeekingProjectileBinding, parameters, mainCamera, actionsActive, _transformed, 
          transformingModule.nonSeekingDirection, transformingModule.colliderTargetArea, car, enableMovementControlsFn
        );
        // One logical button built from the right-value object (if any), _transformButton and the
        // input action; presses count only while actionsActive is true.
        new PlayUI.PlayUIButton(backing, backing._transformationSettings.value.rightValue.map(_ => _.gameObject).asEnum()
          .Concat(backing._transformButton.gameObject).ToArray(), new[] {transformPlayerAction}, null,
          isActive: () => actionsActive.value
        ).onDown.subscribe(dt, _ => {
           var currentTime = Time.time;
           if (shouldTransform(currentTime, nextTransformationTime)) {
            changeAutomatronState(!transformed.value);
             nextTransformationTime = currentTime + backing.transformDelay;
           }
         });
        
        var multipleCarAnimationsOpt = car.maybePlayerCar.flatMap(playerCar => playerCar.sprites.GetComponentInChildrenOption<MultipleCarAnimations>());
        // Read once here, so a mass change made elsewhere after Init is overwritten on revert.
        var startingMass = car.body.mass;

        string animName = null;

        foreach (var currentCarAudioPlayer in car.maybePlayerCar.flatMap(_ => 
        _.maybeCarAudioPlayer)) {
          currentCarAudioPlayer.changeAudioClip(backing.carAudio,true);
        }


        // An emission with no previous value applies the state instantly, with no delay, sound or
        // animation; a real change animates. This subscription lives as long as
        // backing.gameObject, not dt.
        _transformed.changesOpt().subscribe(backing.gameObject, isTransformedTpl => {
          var isTransformed = isTransformedTpl._2;
          var shouldAnimate = isTransformedTpl._1.isSome;

          var skeletonAnimation = transformingModule.transformationAnimation;

          foreach (var transformButton in backing._transformationSettings.value.rightValue) {
            transformButton.gameObject.SetActive(isTransformed);
          }

          foreach (var transformationSprite in sps) {
            if (shouldAnimate) {
              // The sprite is passed as the owner of the delayed call.
              backing.swapAnimationDelay.WithDelay(() => swapSprite(transformationSprite), transformationSprite);
            }
            else swapSprite(transformationSprite);
            
            void swapSprite(TransformingSprite transformingSprite) {
              foreach (var go in transformingSprite.transformedGOs) go.SetActive(isTransformed);
              foreach (var go in transformingSprite.untransformedGOs) go.SetActive(!isTransformed);
            }
          }

          car.body.mass = isTransformed ? backing.transformedMass : startingMass;
          foreach (var timedTransformation in timedTransformation) {
            timedTransformation.transformationProgressImage.gameObject.SetActive(isTransformed);
          }



          spInit.fireButtonVisuals.gameObject.SetActive(isTransformed);
          backing._transformButtonVisuals.gameObject.SetActive(!isTransformed);

          foreach (var multipleCarAnimations in multipleCarAnimationsOpt) multipleCarAnimations.setEnabled(isTransformed);

          foreach (var currentCarAudioPlayer in car.maybePlayerCar.flatMap(_ => 
          _.maybeCarAudioPlayer)) {
            // A null clip while transformed; carAudio again once untransformed.
            currentCarAudioPlayer.changeAudioClip(isTransformed ? null : backing.carAudio, true);
          }

          if (shouldAnimate) {
            backing.transformationSound.playIfSet();

            skeletonAnimation.gameObject.SetActive(true);
            // Fix for "Additive animations must be based on a previous pose." exception that happens if
            // you already used this animation once before.
            // Happens because we are trying to add and existing animation to the animation queue through the 
            // animationState object This will work if animationName is EXACTLY the same as the current animation
            // On another transform, a differnet animationName will be passed through further down and it will throw an 
            // exception
            // soo we need to store the animationName value so it will work every time
            animName = animName ?? skeletonAnimation.AnimationName;
            skeletonAnimation.state.SetAnimation(0, animName, false);
          }
        });
      }

      /// <summary>
      /// Without timed mode, for example transformDelay 0.5 with the last accepted press at 10
      /// gives 10.5, so a press at exactly 10.5 is rejected. In timed mode a press can only
      /// transform: with cooldown 5 and a revert at 20, a press at 24 fails (4 &gt; 5 is false),
      /// but one at 25.1 passes. A press before any revert has no cooldown to wait for.
      /// </summary>
      private bool shouldTransform(float currentTime, float nextTransformationTime) =>
        timedTransformation.isNone ? currentTime > nextTransformationTime :
        !transformed.value && (transformCooldownStartTime.valueOut(out var cooldownStartTime) ?
          currentTime - cooldownStartTime > timedTransformation.__unsafeGetValue.transformationCooldown : 
          true);

      /// <summary>
      /// The early return keeps repeated calls from restarting the timestamps or notifying
      /// subscribers. The timestamps are updated only in timed mode, where the loop runs once.
      /// </summary>
      private void changeAutomatronState(bool isTransformed) {
        if (_transformed.value == isTransformed) return;
        _transformed.value = isTransformed;
        
        foreach (var t in timedTransformation) {
          var time = Time.time;
          if (isTransformed) {
            transformCooldownStartTime = Option<float>.None;
            transformationEndStartTime = some(time);
          }
          else {
            transformCooldownStartTime = some(time);
            transformationEndStartTime = Option<float>.None;
          }
        }
      }

      /// <summary>
      /// The fraction of the duration used so far, for example duration 10, start 3 and now 8 gives
      /// 0.5, so the progress image shows 0.5. Past 1 the car reverts. Because of the else, the
      /// cooldown image only starts filling on the next frame. It keeps updating while
      /// untransformed, since the cooldown start is cleared only by transforming.
      /// </summary>
      private void onUpdate() {
        var currentTime = Time.time;
        foreach (var t in timedTransformation) {
          var transformEnd = transformationEndStartTime.isNone ? 1f : 
            (currentTime - transformationEndStartTime.__unsafeGetValue) / t.transformationDuration;
          if (_transformed.value) {
            t.transformationProgressImage.fillAmount = 1 - transformEnd;
          }

          if (transformationEndStartTime.isSome && transformEnd > 1) {
            changeAutomatronState(false);
          }
          else if (transformCooldownStartTime.isSome) {
            t.transformationCooldownImage.fillAmount = (currentTime - transformCooldownStartTime.__unsafeGetValue) / t.transformationCooldown;
          }
        }
      }

      /// <summary>
      /// Releases what dt tracks: the onUpdate handler and the press subscription.
      /// </summary>
      public void Dispose() => dt.Dispose();
    }
  }
}

/*
 * Drives a Spine skateboard skeleton from air and ground updates, player input and obstacle hits.
 * The base class hooks only push the car onto two subjects, and the nested Init subscribes to
 * them, works out a SkateboardAnimState, and each change of that state sets the skeleton's
 * animation name, loop flag and time scale. An obstacle hit starts a timed sequence of sway, knock
 * down and stand up before normal riding resumes. All subscriptions are bound to this component's
 * game object.
 */
using System;
using Assets.Code.Cars.assets;
using Assets.Code.CarVisuals;
using Assets.Code.Screens.PlayUI;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Cars
{
  public class SkateboardAnimations : MultipleCarAnimationsBase
  {
    [SerializeField] private AnimationData jumpAnimation;
    [SerializeField] private AnimationData fallAnimation;
    [SerializeField] private AnimationData rideAnimation;
    [SerializeField] private AnimationData railingAnimation;
    [SerializeField] private AnimationData kickAnimation;
    [SerializeField] private AnimationData idleAnimation;
    [SerializeField] private AnimationData knockDownAnimation;
    [SerializeField] private AnimationData standUpAnimation;
    [SerializeField] private AnimationData afterHitSwayAnimation;
    [SerializeField] private AnimationData[] trickAnimations;

    /// <summary>
    /// In the air, a vertical speed below this picks Trick: with the default 0.2, a vy of 0.1 gives
    /// Trick, 0.5 gives Jumping and -0.5 gives Falling.
    /// </summary>
    [SerializeField] private float trickVerticalVelocityThreshold = 0.2f;

    /// <summary>
    /// Measured from the hit time; knock down can only start on a ground update after this much
    /// time has passed.
    /// </summary>
    [SerializeField] private float swayAfterHitMinimalDuration = .5f;
    /// <summary>
    /// Added both to the knocked-down duration and to the total time before the hit sequence is
    /// cleared.
    /// </summary>
    [SerializeField] private float waitToStandUpDur = 1.0f;
    [SerializeField] private RCTurboParticles invulnerabilityParticles;

    /// <summary>
    /// Target range of the remap: the delay before the next kick, from 0.5 s at the slow end of the
    /// velocity range to 2 s at the fast end.
    /// </summary>
    [SerializeField,
     AdvancedInspector.Help(AdvancedInspector.HelpType.Info,
                            "Change these to adjust how often the player kicks when accelerating depending " +
                            "on velocity")]
    private FRange kickDelayRange = new FRange(.5f, 2);
    /// <summary>
    /// Source range of the remap: with the defaults, a velocity of 30 gives a kick delay of 1.25 s.
    /// </summary>
    [SerializeField,
     AdvancedInspector.Help(AdvancedInspector.HelpType.Info,
                            "Change these to adjust how often the player kicks when accelerating depending " +
                            "on velocity")]
    private FRange velocityKickRange = new FRange(0, 60);
    /// <summary>
    /// The base class pushes onto these subjects, and nothing reacts until an Init has subscribed
    /// to them.
    /// </summary>
    private readonly Subject<BaseCar> _setGround = new Subject<BaseCar>();
    private readonly Subject<BaseCar> _setAir = new Subject<BaseCar>();

    [Serializable]
    private class AnimationData
    {
      [SpineAnimation]
      public string animation;
      public bool isLooping;
      public float timeScale = 1f;
    }

    protected override void setInAirAnimation(BaseCar car) => _setAir.push(car);
    /// <summary>
    /// The audio option is ignored here; only the car is forwarded.
    /// </summary>
    protected override void setGroundAnimation(BaseCar car, Option<CarAudioPlayer> maybeCarAudio) => 
      _setGround.push(car);

    /// <summary>
    /// Holds the animation state machine; it must be constructed with the backing component, or the
    /// pushed air and ground updates go unhandled.
    /// </summary>
    public class Init
    {
      private readonly SkateboardAnimations _backing;
      private readonly IRxVal<bool> _goPressed;
      private readonly IRxVal<bool> _isRailing;
      private readonly IRxVal<float> _velocity;
      /// <summary>
      /// Both times are None during normal play; a hit sets the fall time, and a later ground
      /// update sets the knock down time.
      /// </summary>
      private Option<float> knockDownAnimStartTime;
      private Option<float> fallDownStartTime;
      private const float fallDownAnimDur = 0.5f;
      private const float standUpAnimDur = 0.6f;
      private float nextKickTime;
      private readonly IRxRef<SkateboardAnimState> _animState = 
        RxRef.a(SkateboardAnimState.Idle);
      public IRxVal<SkateboardAnimState> animState => _animState;

      /// <summary>
      /// With the default wait of 1.0 this is 2.1 s from the start of the knock down until both
      /// timers are cleared.
      /// </summary>
      private float totalKnockDownAnimDur => 1.1f + _backing.waitToStandUpDur;

      public Init(
        SkateboardAnimations backing, IRxVal<bool> goPressed, IRxVal<bool> isRailing, 
        com.beltelor.TLPLib.Reactive.IObservable<Unit> obstacleHit, IRxVal<float> velocity, IRxVal<bool> isInvulnerable
      ) {
        _backing = backing;
        _goPressed = goPressed;
        _isRailing = isRailing;
        _velocity = velocity;
        obstacleHit.subscribe(((Component) backing).gameObject, _ => {
          // A hit is ignored while a hit sequence is already running or while invulnerable, so
          // repeated hits do not restart the timers.
          if (fallDownStartTime.isNone && !isInvulnerable.value) {
            fallDownStartTime = Time.time.some();
            knockDownAnimStartTime = F.none<float>();
          }
        });
        backing._setAir.subscribe(((Component) backing).gameObject, setInAirAnimation);
        backing._setGround.subscribe(((Component) backing).gameObject, setGroundAnimation);
        
        isInvulnerable.subscribe(((Component) backing).gameObject, inv => 
          backing.invulnerabilityParticles.setEmission(inv));
        
        _animState.changesOpt().subscribe(((Component) backing).gameObject, t => {
          // The second element of the change tuple is the newly set state.
          var curr = t._2;
          var animData = getAnimData(curr);
          backing.skeletonAnimation.loop = animData.isLooping;
          backing.skeletonAnimation.AnimationName = animData.animation;
          backing.skeletonAnimation.timeScale = animData.timeScale;
        });
      }

      private AnimationData getAnimData(SkateboardAnimState state) {
        switch (state) {
          case SkateboardAnimState.Idle:
            return _backing.idleAnimation;
          case SkateboardAnimState.Kicking:
            return _backing.kickAnimation;
          case SkateboardAnimState.Riding:
            return _backing.rideAnimation;
          case SkateboardAnimState.Railing:
            return _backing.railingAnimation;
          case SkateboardAnimState.Jumping:
            return _backing.jumpAnimation;
          case SkateboardAnimState.Falling:
            return _backing.fallAnimation;
          case SkateboardAnimState.Trick:
            // random() yields an option, so the loop body runs at most once; with an empty trick
            // array control falls through to the idle animation.
            foreach (var d in _backing.trickAnimations.random()) {
              return d;
            }
            break;
          case SkateboardAnimState.AfterHitSway:
            return _backing.afterHitSwayAnimation;
          case SkateboardAnimState.KnockedDown:
            return _backing.knockDownAnimation;
          case SkateboardAnimState.StandingUp:
            return _backing.standUpAnimation;
        }
        return _backing.idleAnimation;
      }

      private void setInAirAnimation(BaseCar car) {
        // While a hit is being handled, the air update keeps the current state once the knock down
        // has begun, and otherwise shows the sway; outside a hit, the choice depends on vertical
        // velocity.
        _animState.value =
          fallDownStartTime.isSome
            ? (knockDownAnimStartTime.isSome 
              ? _animState.value
              : SkateboardAnimState.AfterHitSway)
            : Math.Abs(car.body.velocity.y) < _backing.trickVerticalVelocityThreshold
              ? SkateboardAnimState.Trick
              : car.body.velocity.y > 0
                ? SkateboardAnimState.Jumping
                : SkateboardAnimState.Falling;
      }

      private void setGroundAnimation(BaseCar car) {
        _animState.value = calculateGroundAnim(car);
      }

      /// <summary>
      /// First advances the hit timers, then picks a state in priority order: hit sequence,
      /// railing, an unfinished kick, a new kick, and finally idle or riding.
      /// </summary>
      private SkateboardAnimState calculateGroundAnim(BaseCar car) {
        // Example: after a hit at t=10 with the default sway of 0.5, the first ground update after
        // t=10.5 starts the knock down.
        if (fallDownStartTime.isSome && knockDownAnimStartTime.isNone && 
          fallDownStartTime.get + _backing.swayAfterHitMinimalDuration < Time.time
        ) {
          knockDownAnimStartTime = Time.time.some();
        }
        else if (knockDownAnimStartTime.isSome && knockDownAnimStartTime.get + totalKnockDownAnimDur < Time.time) {
          knockDownAnimStartTime = fallDownStartTime = F.none<float>(); 
        }

        if (fallDownStartTime.isSome) {
          // With the defaults the state is KnockedDown for 0.5 + 1.0 s after the knock down
          // starts, then StandingUp until the timers are cleared.
          return knockDownAnimStartTime.isSome
            ? knockDownAnimStartTime.get + fallDownAnimDur + _backing.waitToStandUpDur > Time.time
                ? SkateboardAnimState.KnockedDown
                : SkateboardAnimState.StandingUp
            : SkateboardAnimState.AfterHitSway;
        }

        if (_isRailing.value) {
          return SkateboardAnimState.Railing;
        }

        // A running kick is not cut short by a ground update until the Spine track 0 entry is
        // complete.
        if (_animState.value == SkateboardAnimState.Kicking && !isAnimationProgressDone(_backing.skeletonAnimation.state))
          return SkateboardAnimState.Kicking;

        if (_goPressed.value && nextKickTime < Time.time) {
          // Schedules the next kick from the current velocity, so the delay between kicks follows
          // the speed through the two ranges.
          nextKickTime = Time.time + MathUtils.remap(
                           _velocity.value, _backing.velocityKickRange.from, _backing.velocityKickRange.to,
                           _backing.kickDelayRange.from, _backing.kickDelayRange.to);
          return SkateboardAnimState.Kicking;
        }

        // A horizontal speed of 0.5 or less counts as standing still.
        return Mathf.Abs(car.body.velocity.x) <= 0.5f ? SkateboardAnimState.Idle : SkateboardAnimState.Riding;
      }

      private static bool isAnimationProgressDone(global::Spine.AnimationState state) {
        var current = state.GetCurrent(0);
        // An empty track 0 counts as done, so a kick state with no animation playing does not
        // stick.
        return current == null || current.IsComplete;
      }
    }
  }
}

/*
 * Picks a Spine animation, its playback speed and optionally its audio clip from the car's state
 * each update. A car counts as airborne once lastWheelCollision reaches framesToRegisterAirTime,
 * and then the in-air hook runs. Otherwise an entry from animations is chosen by absolute speed,
 * and its settings give either a fixed time scale or one proportional to signed speed.
 * setEnabled(false) stops all of this.
 */
using Assets.Code.Cars.assets;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;
using AdvancedInspector;

namespace Assets.Code.CarVisuals {
  public abstract class MultipleCarAnimationsBase : CarAnimationBase {
    [SerializeField] protected CarSprites.AnimatorSpeedType animatorSpeedType = CarSprites.AnimatorSpeedType.LeftWheelRotation;
    [SerializeField] protected float animationMaxSpeed = 10000;
    [SerializeField] protected float animationMinSpeed = -10000;
    [SerializeField] [NotNull] protected SkeletonAnimation skeletonAnimation;
    [SerializeField] private int framesToRegisterAirTime = 10;
    [SerializeField, Help(HelpType.Info, "If set to true all audio clips in animations will be used (None disables the sound), otherwise fields will be ignored.")] private bool _enableCustomSoundsForAnimations = false;
    [SerializeField] AudioClip inAirAnimationAudioClip;
    [SerializeField] AnimationBasedOnSpeed[] animations;

    bool isEnabled = true;

    public void setEnabled(bool enabled) {
      isEnabled = enabled;
      // update no longer touches timeScale while disabled, so it is reset to normal speed here.
      if (!enabled) skeletonAnimation.timeScale = 1f;
    }

    public override void inMenuUpdate() {}

    public override void update(
      BaseCar car, Option<CarAudioPlayer> maybeCarAudio, BaseCar.DriveMode driveMode, 
      int lastWheelCollision
    ) {
      if (!isEnabled) return;
      // With the default of 10, a value of 9 keeps ground animations and 10 switches to air.
      var carInAir = lastWheelCollision >= framesToRegisterAirTime;
      if (carInAir) {
        setInAirAnimation(car);
        if (_enableCustomSoundsForAnimations && maybeCarAudio.valueOut(out var audioPlayer))
          audioPlayer.changeAudioClip(inAirAnimationAudioClip, false);
      } else {
        setGroundAnimation(car, maybeCarAudio);
      }
    }

    protected virtual void setInAirAnimation(BaseCar car) {}

    protected virtual void setGroundAnimation(BaseCar car, Option<CarAudioPlayer> maybeCarAudio) {
      // The first entry is the fallback when no threshold is reached; an empty array throws here.
      var bestAnimation = animations[0];
      var animatorSpeed = CarAnimationSimple.animatorSpeed(animatorSpeedType, car);

      // The last qualifying entry in array order wins, so entries must be in ascending threshold
      // order. Example: thresholds 0, 5, 20 with |speed| 12 pick the second.
      foreach (var baseAnimation in animations) {
        if (Mathf.Abs(animatorSpeed) >= baseAnimation.speedThreshold) {
          bestAnimation = baseAnimation;
        }
      }
      skeletonAnimation.AnimationName = bestAnimation.animationName;
      // Selection uses absolute speed, but the ratio branch multiplies signed speed, so reverse
      // motion can yield a negative time scale. Example: speed -30 with ratio 0.1 gives -3.
      skeletonAnimation.timeScale = bestAnimation.speedSettings.isA
        // Fixed timeScale
        ? bestAnimation.speedSettings.value.__unsafeGetLeft.value_
        // Speed ratio
        : Mathf.Clamp(animatorSpeed * bestAnimation.speedSettings.value.__unsafeGetRight.value_, animationMinSpeed, animationMaxSpeed);

      if (_enableCustomSoundsForAnimations && maybeCarAudio.valueOut(out var carAudio))
        carAudio.changeAudioClip(bestAnimation.audioClip, false);
    }

    [System.Serializable]
    public struct FixedTimeScale {
      [SerializeField] float value;

      public float value_ => value;
    }

    [System.Serializable]
    public struct SpeedRatio {
      [SerializeField] private float value;

      public float value_ => value;
    }

    /// <summary>
    /// A non-generic subclass gives Unity's serializer a concrete type; each float is wrapped in
    /// its own struct so the two sides are distinct types.
    /// </summary>
    [System.Serializable]
    public class EitherSpeedSettings : UnityEither<FixedTimeScale, SpeedRatio> { }

    /// <summary>
    /// One speed band: its animation, minimum absolute speed, clip and time-scale rule.
    /// </summary>
    [System.Serializable]
    public struct AnimationBasedOnSpeed {
      [SpineAnimation] public string animationName;
      public float speedThreshold;
      public AudioClip audioClip;
      public EitherSpeedSettings speedSettings;
    }
  }
}

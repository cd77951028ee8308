/*
 * Turns a car's motion into one animation speed and passes it to the subclass's setSpeed. A raw
 * speed is chosen by animatorSpeedType, scaled by animatorSpeedRatio as animatorClampType
 * dictates, then clamped to ±animationMaxSpeed. It is forced to 0 when stopAnimationWhenReleased
 * is set and the drive mode is Nothing.
 */
using Assets.Code.Cars.assets;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using static Assets.Code.CarSprites;

namespace Assets.Code.CarVisuals {
  public abstract class CarAnimationSimple : CarAnimationBase {
    public AnimatorSpeedType animatorSpeedType = AnimatorSpeedType.LeftWheelRotation;
    public AnimatorClampType animatorClampType = AnimatorClampType.NonClamped;
    public float animationMaxSpeed = 10000;
    public float animatorSpeedRatio;
    public bool stopAnimationWhenReleased;

    protected abstract void setSpeed(float speed);

    public override void update(
      BaseCar car, Option<CarAudioPlayer> maybeCarAudio, BaseCar.DriveMode driveMode, int lastWheelCollision
    ) {
      var realSpeed = 
        stopAnimationWhenReleased && driveMode == BaseCar.DriveMode.Nothing 
          ? 0
          : Mathf.Clamp(animatorScale(animatorSpeed(animatorSpeedType, car)), -animationMaxSpeed, animationMaxSpeed);
      setSpeed(realSpeed);
    }

    public static float animatorSpeed(AnimatorSpeedType animatorSpeedType, BaseCar car) {
      switch (animatorSpeedType) {
        case AnimatorSpeedType.LeftWheelRotation:
          // Uses the negated left-wheel angular velocity; a car that is not a BaseCarWithWheels
          // yields 0 through the null-conditional.
          return -(car as BaseCarWithWheels)?.leftWheel.angularVelocity ?? 0;
        case AnimatorSpeedType.BodyVelocityX:
          return car.body.velocity.x;
        default:
          throw new System.ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Example with ratio 0.05 and speed -200, giving -10: NonClamped returns -10, ClampedToZero
    /// returns 0 and Mirrored returns 10.
    /// </summary>
    public float animatorScale(float speed) {
      switch (animatorClampType) {
        case AnimatorClampType.NonClamped:
          return speed * animatorSpeedRatio;
        case AnimatorClampType.ClampedToZero:
          return Mathf.Max(speed * animatorSpeedRatio, 0);
        case AnimatorClampType.Mirrored:
          return Mathf.Abs(speed * animatorSpeedRatio);
        default:
          throw new System.ArgumentOutOfRangeException();
      }
    }
  }
}

/*
 * Contract for car visuals: one call for menu display and one per driving update with car state
 * and wheel-contact count.
 */
using Assets.Code.Cars.assets;
using UnityEngine;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.CarVisuals {
  public abstract class CarAnimationBase : MonoBehaviour {
    public abstract void inMenuUpdate();
    public abstract void update(
      BaseCar car, Option<CarAudioPlayer> maybeCarAudio, 
      BaseCar.DriveMode driveMode, int lastWheelCollision
    );
  }
}

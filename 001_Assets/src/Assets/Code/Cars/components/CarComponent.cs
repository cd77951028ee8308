/*
 * Base for car add-ons, which receive the body, max speed, drive mode and tilt through
 * fixedUpdate.
 */
using UnityEngine;

namespace Assets.Code.Cars.components {
    public abstract class CarComponent : MonoBehaviour {
        public abstract void fixedUpdate(
            Rigidbody2D body, float calculatedMaxSpeed, BaseCar.DriveMode driveMode, float tilt
        );
    }
}

using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// A drawn wheel of a car: in play it follows its physics wheel and turns with it (while the car's wheel positions
  /// are locked it stays at its place in the car and only turns); in the menus it is turned by hand.
  /// </summary>
  public class WheelSprite : MonoBehaviour {
    Option<Rigidbody2D> wheelOpt = Option<Rigidbody2D>.None;
    Vector3 placeInCar;

    public WheelSprite init(Rigidbody2D wheel, BaseCarWithWheels car) {
      wheelOpt = wheel.some();
      placeInCar = transform.localPosition;
      return this;
    }

    public void rotateWheelsInMenu(float amount) => transform.Rotate(0, 0, amount);

    public void onLateUpdate(bool wheelPositionsLocked) {
      foreach (var wheel in wheelOpt) {
        if (wheelPositionsLocked) transform.localPosition = placeInCar;
        else {
          var position = wheel.transform.position;
          transform.position = new Vector3(position.x, position.y, transform.position.z);
        }
        transform.rotation = wheel.transform.rotation;
      }
    }
  }
}

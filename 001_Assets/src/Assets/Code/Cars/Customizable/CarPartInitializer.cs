/*
 * Base component for car parts that set themselves up from optional left and right wheel
 * transforms.
 */
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public abstract class CarPartInitializer : MonoBehaviour {
    public abstract void init(Option<Transform> maybeLeftWheel, Option<Transform> maybeRightWheel);
  }
}

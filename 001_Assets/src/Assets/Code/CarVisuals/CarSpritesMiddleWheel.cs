/*
 * Places this object between two wheel transforms each Update. It sits at positionRatio along the
 * segment from the left wheel to the right one, with its z rotation aligned to that segment. It
 * can also copy the left wheel's rotation onto an optional wheel.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.CarVisuals {
  [AdvancedInspectorAttribute(true)]
  public class CarSpritesMiddleWheel : MonoBehaviour, IMB_Update {
    [SerializeField] private Transform leftWheel, rightWheel;
    [SerializeField] private float positionRatio = 0.5f;
    [SerializeField, Group("Optional")] private Transform wheelToRotate;

    public void Update() {
      run();
    }

    [Inspect(Priority = 1)]
    void run() {
      // Local positions are mixed directly, so the result lies between the wheels only when they
      // share this object's parent space.
      var left = leftWheel.localPosition;
      var right = rightWheel.localPosition;
      var dif = right - left;

      // Example: left (0,0), right (2,2), ratio 0.5 gives position (1,1) and Atan2 gives 45
      // degrees.
      transform.localPosition = left + dif * positionRatio;
      transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg);

      if (wheelToRotate)
        wheelToRotate.localRotation = leftWheel.localRotation;
    }
  }
}

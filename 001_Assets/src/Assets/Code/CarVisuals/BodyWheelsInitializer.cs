/*
 * Makes the extra body wheel transforms copy the rotation of the car's real wheels, which are
 * handed in through init. Every frame Update copies the rotation to each listed transform on that
 * side. Before init runs, both options are None and nothing moves. Validation reports an error
 * only when both arrays are empty.
 */
using System.Collections.Generic;
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Code.CarVisuals {
  [Help(HelpType.Warning, "This script must be referenced in CarPartSprites to take effect.")]
  public class BodyWheelsInitializer : Assets.Code.Cars.Customizable.CarPartInitializer,
    IMB_Update, OnObjectValidate {

    [SerializeField, NotNull] Transform[] leftWheels;
    [SerializeField, NotNull] Transform[] rightWheels;

    Option<Transform> leftWheelOpt = Option<Transform>.None;
    Option<Transform> rightWheelOpt = Option<Transform>.None;

    public IEnumerable<ErrorMsg> onObjectValidate(Object containingComponent) {
      if (leftWheels.isEmpty() && rightWheels.isEmpty())
        yield return new ErrorMsg(
          $"No wheels set for {nameof(BodyWheelsInitializer)}!", this
        );
    }

    public override void init(Option<Transform> maybeLeftWheel, Option<Transform> maybeRightWheel) {
      aif("left wheel", maybeLeftWheel, leftWheels);
      aif("right wheel", maybeRightWheel, rightWheels);
      
      leftWheelOpt = maybeLeftWheel;
      rightWheelOpt = maybeRightWheel;
    }

    /// <summary>
    /// This only logs the problem. init still stores the None wheel, so that side's transforms
    /// simply stay still.
    /// </summary>
    void aif(string name, Option<Transform> maybeWheel, Transform[] transforms) {
      if (maybeWheel.isNone && transforms.nonEmpty())
        Log.d.error($"{name} transforms were set, but we were not given a wheel", this);
    }

    public void Update() {
      // localRotation is copied rather than world rotation, so each follower matches the source
      // wheel relative to its own parent.
      foreach (var wheel in leftWheelOpt)
      foreach (var wheelTransf in leftWheels) wheelTransf.localRotation = wheel.localRotation;

      foreach (var wheel in rightWheelOpt)
      foreach (var wheelTransf in rightWheels) wheelTransf.localRotation = wheel.localRotation;
    }
  }
}

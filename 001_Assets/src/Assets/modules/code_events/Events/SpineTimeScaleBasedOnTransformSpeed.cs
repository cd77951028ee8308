/*
 * Each frame, measures how fast this transform moved since the previous frame and sets the Spine
 * animation's time scale from that speed, multiplied and then clamped to the range.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using Spine.Unity;
using UnityEngine;

namespace Assets.modules.code_events.Events {
  public class SpineTimeScaleBasedOnTransformSpeed : MonoBehaviour, IMB_Update {
    [SerializeField] private SkeletonAnimation skeletonAnimation;
    [SerializeField] private FRange timeScaleExtremums = new FRange(.5f, 2);
    [SerializeField] private float timeScaleMultiplier = 1;

    private Option<Vector3> previousPosition = Option<Vector3>.None;

    public void Update() {
      var currentPosition = transform.position;
      // Skipped on the first frame, when there is no previous position, and when deltaTime is
      // about zero, which would divide by zero; e.g. 0.1 units in 0.02 s gives speed 5, which the
      // default range clamps to 2.
      if (!Mathf.Approximately(0, Time.deltaTime) && previousPosition.valueOut(out var prevPos)) {
        var speed = (currentPosition - prevPos).magnitude / Time.deltaTime;
        skeletonAnimation.setTimeScale(
          Mathf.Clamp(speed * timeScaleMultiplier, timeScaleExtremums.from, timeScaleExtremums.to)
        );
      }
      previousPosition = currentPosition.some();
    }
  }
}

using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.modules.camera_chase {
  /// <summary>
  /// Takes the camera away from the car to something else (a transform it keeps following, or a point) and back:
  /// <see cref="chase"/> moves it there over a duration and holds it there; <see cref="resetChase"/> moves it
  /// from a given position back to where the camera would be without a chase, and the chase is over.
  /// </summary>
  public class CameraChaseController {
    public enum ChaseState : byte { None, Chasing, Resetting }

    public ChaseState state { get; private set; } = ChaseState.None;

    Either<Transform, Vector3> target;
    Vector3 lastTargetPos;
    float zoom, duration, elapsed;
    // Where the move starts; a chase starts where the camera is at its first frame.
    Option<Vector3> from = Option<Vector3>.None;

    public void chase(Either<Transform, Vector3> target, float duration, float zoom) {
      this.target = target;
      this.duration = duration;
      this.zoom = zoom;
      elapsed = 0;
      from = Option<Vector3>.None;
      state = ChaseState.Chasing;
    }

    public void resetChase(float duration, Vector3 from) {
      this.duration = duration;
      elapsed = 0;
      this.from = from.some();
      state = ChaseState.Resetting;
    }

    /// <param name="current">where the camera is</param>
    /// <param name="withoutChase">where the camera would be without a chase</param>
    public Vector3 getCameraPos(Vector3 current, Vector3 withoutChase, float dt) {
      if (state == ChaseState.None) return withoutChase;
      if (from.isNone) from = current.some();
      elapsed += dt;
      var t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
      var smoothT = t * t * (3 - 2 * t);
      if (state == ChaseState.Chasing) {
        if (target.isRight) lastTargetPos = target.__unsafeGetRight;
        else if (target.__unsafeGetLeft) lastTargetPos = target.__unsafeGetLeft.position;
        return Vector3.Lerp(from.get, lastTargetPos.withZ(zoom), smoothT);
      }
      if (t >= 1) state = ChaseState.None;
      return Vector3.Lerp(from.get, withoutChase, smoothT);
    }
  }
}

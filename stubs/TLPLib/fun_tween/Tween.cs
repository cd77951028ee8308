// Replacement of the library's fun_tween Tween: a value going from start to end along an ease over a duration. A
// relative tween's values are amounts added to the target, not values set on it.
using UnityEngine;

namespace com.beltelor.TLPLib.Tween.fun_tween {
  public sealed class Tween<A> {
    public readonly TweenLerp<A> lerp;
    public readonly A start, end;
    public readonly bool relative;
    public readonly Ease ease;
    public readonly float duration;

    public Tween(TweenLerp<A> lerp, A start, A end, bool relative, Ease ease, float duration) {
      this.lerp = lerp;
      this.start = start;
      this.end = end;
      this.relative = relative;
      this.ease = ease;
      this.duration = duration;
    }

    /// <summary>The value at that time, the time held between 0 and the duration.</summary>
    public A eval(float time) =>
      lerp.lerp(start, end, ease(duration <= 0 ? 1 : Mathf.Clamp01(time / duration)));
  }
}

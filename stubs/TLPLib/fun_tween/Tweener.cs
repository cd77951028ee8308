// Replacement of the library's fun_tween Tweener: a tween bound to the target it changes (Tweener<A, T>), and the
// tweeners of the engine's values the game uses (static Tweener). "From" tweeners end where the target is when made;
// a "to" tweener without a start, and tweenScaleRelative, start from there.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.TLPLib.Tween.fun_tween {
  public sealed class Tweener<A, T> : TweenTimelineElement {
    public readonly Tween<A> tween;
    public readonly T target;
    readonly TweenMutator<A, T> mutator;

    public Tweener(Tween<A> tween, T target, TweenMutator<A, T> mutator) {
      this.tween = tween;
      this.target = target;
      this.mutator = mutator;
    }

    public float duration => tween.duration;

    public void setRelativeTimePassed(
      float previousTimePassed, float timePassed, bool playingForwards, bool applyEffectsForRelativeTweens
    ) {
      if (!tween.relative) mutator(tween.eval(timePassed), target, false);
      else if (applyEffectsForRelativeTweens)
        mutator(tween.lerp.difference(tween.eval(timePassed), tween.eval(previousTimePassed)), target, true);
    }
  }

  public static class Tweener {
    public static Tweener<A, T> a<A, T>(Tween<A> tween, T target, TweenMutator<A, T> mutator) =>
      new Tweener<A, T>(tween, target, mutator);

    static Tweener<Vector3, Transform> vector3(
      Transform t, Vector3 start, Vector3 end, bool relative, Ease ease, float duration,
      TweenMutator<Vector3, Transform> mutator
    ) => a(TweenOps.tween(TweenOps.vector3, start, end, relative, ease, duration), t, mutator);

    static Tweener<float, T> float_<T>(
      T target, float start, float end, Ease ease, float duration, TweenMutator<float, T> mutator
    ) => a(TweenOps.tween(TweenOps.float_, start, end, false, ease, duration), target, mutator);

    public static Tweener<Vector3, Transform> tweenPosition(
      Transform t, Vector3 start, Vector3 end, Ease ease, float duration, bool relative = false
    ) => vector3(t, start, end, relative, ease, duration, (v, tr, rel) => tr.position = rel ? tr.position + v : v);

    public static Tweener<Vector3, Transform> tweenPosition(Transform t, Vector3 end, Ease ease, float duration) =>
      tweenPosition(t, t.position, end, ease, duration);

    public static Tweener<Vector3, Transform> tweenLocalPositionFrom(
      Transform t, Vector3 start, Ease ease, float duration
    ) => vector3(t, start, t.localPosition, false, ease, duration, (v, tr, _) => tr.localPosition = v);

    public static Tweener<Vector3, Transform> tweenScale(
      Transform t, Vector3 start, Vector3 end, Ease ease, float duration
    ) => vector3(t, start, end, false, ease, duration, (v, tr, _) => tr.localScale = v);

    public static Tweener<Vector3, Transform> tweenScaleFrom(Transform t, Vector3 start, Ease ease, float duration) =>
      tweenScale(t, start, t.localScale, ease, duration);

    /// <summary>From the scale the transform has now to <paramref name="end"/>.</summary>
    public static Tweener<Vector3, Transform> tweenScaleRelative(
      this Transform t, Vector3 end, Ease ease, float duration
    ) => tweenScale(t, t.localScale, end, ease, duration);

    /// <summary>Euler angles, turned through on the way (0 to 360 is a full turn).</summary>
    public static Tweener<Vector3, Transform> tweenLocalRotation(
      Transform t, Vector3 start, Vector3 end, Ease ease, float duration
    ) => vector3(t, start, end, false, ease, duration, (v, tr, _) => tr.localEulerAngles = v);

    public static Tweener<float, Graphic> tweenColorAlpha(
      Graphic graphic, float start, float end, Ease ease, float duration
    ) => float_(graphic, start, end, ease, duration, (v, g, _) => {
      var color = g.color;
      color.a = v;
      g.color = color;
    });

    public static Tweener<float, Image> tweenFillAmount(Image image, float start, float end, Ease ease, float duration) =>
      float_(image, start, end, ease, duration, (v, i, _) => i.fillAmount = v);

    public static Tweener<float, Action<float>> tweenFloat(
      float start, float end, Ease ease, float duration, Action<float> setValue
    ) => float_(setValue, start, end, ease, duration, (v, set, _) => set(v));
  }
}

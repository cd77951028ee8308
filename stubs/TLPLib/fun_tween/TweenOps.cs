// Replacement of the library's fun_tween TweenOps: the tweened types' ops and the tween of a value from a start to an end.
using UnityEngine;

namespace com.beltelor.TLPLib.Tween.fun_tween {
  public static class TweenOps {
    public static readonly TweenLerp<float> float_ =
      new TweenLerp<float>((a, b, t) => a + (b - a) * t, (a, b) => a - b);
    /// <summary>Integers rounded up on the way (a count going from 0 to 10 shows 1 as soon as it leaves 0).</summary>
    public static readonly TweenLerp<int> intCeiled =
      new TweenLerp<int>((a, b, t) => Mathf.CeilToInt(a + (b - a) * t), (a, b) => a - b);
    public static readonly TweenLerp<Vector3> vector3 =
      new TweenLerp<Vector3>((a, b, t) => a + (b - a) * t, (a, b) => a - b);

    public static Tween<A> tween<A>(TweenLerp<A> lerp, A start, A end, bool relative, Ease ease, float duration) =>
      new Tween<A>(lerp, start, end, relative, ease, duration);
  }
}

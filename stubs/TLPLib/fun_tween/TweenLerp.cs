// Replacement of the library's fun_tween TweenLerp: how a tweened type goes between two values, and how far apart two
// values are (what a relative tween adds to its target).
using System;

namespace com.beltelor.TLPLib.Tween.fun_tween {
  public sealed class TweenLerp<A> {
    readonly Func<A, A, float, A> _lerp;
    readonly Func<A, A, A> _difference;

    public TweenLerp(Func<A, A, float, A> lerp, Func<A, A, A> difference) {
      _lerp = lerp;
      _difference = difference;
    }

    /// <summary>The value at <paramref name="t"/> between start (0) and end (1); eases may take t past either.</summary>
    public A lerp(A start, A end, float t) => _lerp(start, end, t);
    /// <summary>a minus b.</summary>
    public A difference(A a, A b) => _difference(a, b);
  }
}

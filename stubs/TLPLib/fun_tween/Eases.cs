// Replacement of the library's fun_tween Eases: the ease curves the game names, each going from 0 at 0 to 1 at 1.
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.Tween.fun_tween {
  public static class Eases {
    public static readonly Ease
      linear = t => t,
      quadIn = t => t * t,
      quadOut = t => t * (2 - t),
      quadInOut = t => t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t),
      cubicOut = t => 1 + (t - 1) * (t - 1) * (t - 1),
      sineInOut = t => (1 - Mathf.Cos(Mathf.PI * t)) / 2,
      expoInOut = t =>
        t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? MathF.Pow(2, 20 * t - 10) / 2 : 1 - MathF.Pow(2, 10 - 20 * t) / 2,
      // Overshoots past 1 and settles back.
      backOut = t => {
        const float overshoot = 1.70158f;
        var u = t - 1;
        return 1 + u * u * ((overshoot + 1) * u + overshoot);
      },
      // Springs past 1 and back with a decaying swing.
      elasticOut = t =>
        t <= 0 ? 0 : t >= 1 ? 1 : MathF.Pow(2, -10 * t) * Mathf.Sin((10 * t - 0.75f) * (2 * Mathf.PI / 3)) + 1,
      // Falls to 1 and bounces three times, each bounce lower.
      bounceOut = t => {
        const float k = 7.5625f, d = 2.75f;
        if (t < 1 / d) return k * t * t;
        if (t < 2 / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
        t -= 2.625f / d;
        return k * t * t + 0.984375f;
      };
  }
}

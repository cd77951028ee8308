// Stand-in for DOTween's Ease: the ease curves the game names, as the standard easing equations.
using UnityEngine;

namespace DG.Tweening {
  public enum Ease {
    Linear, InSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, InQuint, OutBack, OutBounce, InOutBounce
  }

  static class EaseCurves {
    /// <summary>The eased share of the way at the share t of the time: 0 at 0, 1 at 1.</summary>
    internal static float evaluate(Ease ease, float t) {
      switch (ease) {
        case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
        case Ease.InOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
        case Ease.InQuad: return t * t;
        case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
        case Ease.InOutQuad: return t < .5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
        case Ease.InCubic: return t * t * t;
        case Ease.InQuint: return t * t * t * t * t;
        case Ease.OutBack: {
          const float s = 1.70158f;
          var u = t - 1;
          return 1 + (s + 1) * u * u * u + s * u * u;
        }
        case Ease.OutBounce: return outBounce(t);
        case Ease.InOutBounce: return t < .5f ? (1 - outBounce(1 - 2 * t)) / 2 : (1 + outBounce(2 * t - 1)) / 2;
        default: return t;
      }
    }

    static float outBounce(float t) {
      const float n = 7.5625f, d = 2.75f;
      if (t < 1 / d) return n * t * t;
      if (t < 2 / d) return n * (t -= 1.5f / d) * t + .75f;
      if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + .9375f;
      return n * (t -= 2.625f / d) * t + .984375f;
    }
  }
}

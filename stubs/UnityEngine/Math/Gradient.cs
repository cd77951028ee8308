// Stand-in for UnityEngine.Gradient: colour keys and alpha keys along 0..1, evaluated by linear blending
// between the keys around a time (the default gradient is white all along).
using System;

namespace UnityEngine {
  [Serializable]
  public struct GradientColorKey {
    public Color color;
    public float time;

    public GradientColorKey(Color color, float time) {
      this.color = color;
      this.time = time;
    }
  }

  [Serializable]
  public struct GradientAlphaKey {
    public float alpha;
    public float time;

    public GradientAlphaKey(float alpha, float time) {
      this.alpha = alpha;
      this.time = time;
    }
  }

  [Serializable]
  public class Gradient {
    [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
    [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

    /// <summary>
    /// The getter hands out the stored array itself, so changing its elements changes the gradient;
    /// Unity's getter returns a copy.
    /// </summary>
    public GradientColorKey[] colorKeys { get => m_ColorKeys; set => m_ColorKeys = sorted(value, k => k.time); }
    public GradientAlphaKey[] alphaKeys { get => m_AlphaKeys; set => m_AlphaKeys = sorted(value, k => k.time); }

    /// <summary>
    /// This always blends linearly; Unity's GradientMode, including Fixed, which does not blend, is
    /// absent here.
    /// </summary>
    public Color Evaluate(float time) {
      var rgb = blend(m_ColorKeys, k => k.time, k => k.color, Color.Lerp, time, Color.white);
      rgb.a = blend(m_AlphaKeys, k => k.time, k => k.alpha, Mathf.Lerp, time, 1f);
      return rgb;
    }

    static K[] sorted<K>(K[] keys, Func<K, float> time) {
      var copy = (K[]) keys.Clone();
      Array.Sort(copy, (a, b) => time(a).CompareTo(time(b)));
      return copy;
    }

    static V blend<K, V>(K[] keys, Func<K, float> time, Func<K, V> value, Func<V, V, float, V> lerp, float t, V ifNone) {
      if (keys == null || keys.Length == 0) return ifNone;
      if (t <= time(keys[0])) return value(keys[0]);
      for (var i = 1; i < keys.Length; i++) {
        if (t <= time(keys[i])) {
          var from = time(keys[i - 1]);
          var span = time(keys[i]) - from;
          return lerp(value(keys[i - 1]), value(keys[i]), span <= 0 ? 1 : (t - from) / span);
        }
      }
      return value(keys[keys.Length - 1]);
    }
  }
}

// Stand-in for UnityEngine.AnimationCurve: keys joined by cubic Hermite segments; before the first key and after
// the last the curve keeps their values.
using System;
using System.Linq;

namespace UnityEngine {
  [Serializable]
  public class AnimationCurve {
    Keyframe[] _keys;

    public AnimationCurve() : this(new Keyframe[0]) { }
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

    public Keyframe[] keys {
      get => _keys.ToArray();
      set => _keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
    }

    public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
      new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

    public float Evaluate(float time) {
      if (_keys.Length == 0) return 0;
      if (time <= _keys[0].time) return _keys[0].value;
      var last = _keys[_keys.Length - 1];
      if (time >= last.time) return last.value;
      var i = 1;
      while (_keys[i].time < time) i++;
      Keyframe a = _keys[i - 1], b = _keys[i];
      var dt = b.time - a.time;
      var u = (time - a.time) / dt;
      float u2 = u * u, u3 = u2 * u;
      return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * a.outTangent * dt
        + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * b.inTangent * dt;
    }
  }
}

// Stand-in for DOTween's DOTween: makes sequences and tweens of any value, and runs every live tween once a frame
// from a hidden runner object that the first tween creates (a new one after the scene is reset).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
  public static class DOTween {
    static readonly List<Tween> tweens = new List<Tween>();
    static DOTweenRunner runner;

    public static Sequence Sequence() => add(new Sequence());

    public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
      add(new ValueTweener<float>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

    public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
      add(new ValueTweener<Vector3>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

    internal static T add<T>(T tween) where T : Tween {
      if (runner == null) {
        tweens.Clear();
        var go = new GameObject("[DOTween]");
        UnityEngine.Object.DontDestroyOnLoad(go);
        runner = go.AddComponent<DOTweenRunner>();
      }
      tweens.Add(tween);
      return tween;
    }

    internal static void update() {
      foreach (var tween in tweens.ToArray())
        if (!tween.inSequence) tween.step();
      tweens.RemoveAll(t => t.killed || t.inSequence);
    }
  }

  sealed class DOTweenRunner : MonoBehaviour {
    void Update() => DOTween.update();
  }
}

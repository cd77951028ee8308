// Stand-in for DOTween's TweenSettingsExtensions: settings, callbacks and sequence building, chained on the tween.
namespace DG.Tweening {
  public static class TweenSettingsExtensions {
    public static T SetEase<T>(this T t, Ease ease) where T : Tween {
      t.ease = ease;
      return t;
    }

    public static T SetDelay<T>(this T t, float delay) where T : Tween {
      t.delay = delay;
      return t;
    }

    /// <summary>-1 loops for ever.</summary>
    public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
      // Only 0 is changed here; DOTween also turns a count below -1 into -1 (for ever), which this
      // stub keeps.
      t.loops = loops == 0 ? 1 : loops;
      t.loopType = loopType;
      return t;
    }

    /// <summary>true: the tween runs on unscaled time, so it runs while the game's time is stopped.</summary>
    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween {
      t.unscaled = isIndependentUpdate;
      return t;
    }

    public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween {
      t.autoKill = autoKillOnCompletion;
      return t;
    }

    /// <summary>Replaces the callback called when the tween completes.</summary>
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
      t.onComplete = action;
      return t;
    }

    public static T From<T>(this T t) where T : Tweener {
      t.from();
      return t;
    }

    public static Sequence Append(this Sequence s, Tween t) => s.append(t);
    public static Sequence Join(this Sequence s, Tween t) => s.join(t);
    public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.insert(atPosition, t);
    public static Sequence AppendInterval(this Sequence s, float interval) => s.appendInterval(interval);
    public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.insertCallback(s.duration, callback);
    public static Sequence PrependCallback(this Sequence s, TweenCallback callback) => s.insertCallback(0, callback);
    public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) =>
      s.insertCallback(atPosition, callback);
  }
}

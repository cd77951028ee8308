// Stand-in for DOTween's Tweener: a tween of one value from its start to its end value. The start value is read
// from the target when the tween first runs, unless ChangeStartValue or From() gave it.
using System;

namespace DG.Tweening {
  public abstract class Tweener : Tween {
    /// <summary>Starts from this value (of the tweened type) instead of the target's.</summary>
    public abstract Tweener ChangeStartValue(object newStartValue);
    /// <summary>Swaps: the target goes to the end value now and tweens back to its current value.</summary>
    internal abstract void from();
  }

  sealed class ValueTweener<T> : Tweener {
    readonly Func<T> getter;
    readonly Action<T> setter;
    readonly Func<T, T, float, T> lerp;
    T start, end;
    bool started;

    internal ValueTweener(UnityEngine.Object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp) {
      this.target = target;
      this.getter = getter;
      this.setter = setter;
      this.end = end;
      this.duration = duration;
      this.lerp = lerp;
    }

    public override Tweener ChangeStartValue(object newStartValue) {
      start = (T) newStartValue;
      started = true;
      return this;
    }

    internal override void from() {
      start = end;
      end = getter();
      started = true;
      set(start);
    }

    internal override void render(float time, bool newLoop) {
      if (!started) {
        start = getter();
        started = true;
      }
      set(lerp(start, end, duration > 0 ? time / duration : 1));
    }

    internal override void rewindValues() {
      if (started) set(start);
    }

    void set(T value) {
      if (ReferenceEquals(target, null) || target != null) setter(value);
    }
  }
}

// Stand-in for DOTween's TweenExtensions: controlling a tween once made. A killed tween ignores them.
namespace DG.Tweening {
  public static class TweenExtensions {
    public static T Play<T>(this T t) where T : Tween {
      if (!t.killed) t.playing = true;
      return t;
    }

    public static T Pause<T>(this T t) where T : Tween {
      t.playing = false;
      return t;
    }

    /// <summary>complete: goes to the end first, calling OnComplete.</summary>
    public static void Kill(this Tween t, bool complete = false) {
      if (t.killed) return;
      if (complete) t.complete();
      t.kill();
    }

    /// <summary>Back to the start and plays forward; includeDelay: waits its delay again.</summary>
    public static void Restart(this Tween t, bool includeDelay = true) => t.restart(includeDelay);

    /// <summary>Back to the start, paused.</summary>
    public static void Rewind(this Tween t) {
      if (t.killed) return;
      t.rewind();
      t.elapsedDelay = 0;
      t.playing = false;
    }

    public static void Complete(this Tween t) => t.complete();
    /// <summary>Whether the tween has reached its end.</summary>
    public static bool IsComplete(this Tween t) => t.completed;
    /// <summary>Whether the tween is still alive (not killed).</summary>
    public static bool IsActive(this Tween t) => !t.killed;

    /// <summary>To the time past the delay (loops counted), then paused unless andPlay.</summary>
    public static void Goto(this Tween t, float to, bool andPlay = false) {
      if (t.killed) return;
      t.elapsedDelay = t.delay;
      t.goTo(to);
      if (!t.killed) t.playing = andPlay;
    }
  }
}

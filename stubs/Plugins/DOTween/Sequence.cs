// Stand-in for DOTween's Sequence: tweens and callbacks placed on one timeline, played as one tween. A placed tween
// is run by the sequence only; a callback fires once each time the timeline passes it going forward.
using System;
using System.Collections.Generic;

namespace DG.Tweening {
  /// <summary>
  /// Entries stay ordered by start, with equal starts in the order they were placed. Moving forward
  /// steps each started or touched tween and fires passed callbacks. Moving back steps touched
  /// tweens in reverse and re-arms the callbacks lying after the new time.
  /// </summary>
  public sealed class Sequence : Tween {
    sealed class Entry {
      public float at;
      public Tween tween;
      public TweenCallback callback;
      public bool fired;
    }

    readonly List<Entry> entries = new List<Entry>();
    float lastStart, lastTime;

    internal Sequence() { ease = Ease.Linear; }

    internal Sequence insert(float at, Tween tween) {
      tween.inSequence = true;
      lastStart = at;
      duration = Math.Max(duration, at + tween.delay + tween.fullDuration);
      return place(new Entry { at = at, tween = tween });
    }

    internal Sequence append(Tween tween) => insert(duration, tween);
    internal Sequence join(Tween tween) => insert(lastStart, tween);
    internal Sequence appendInterval(float interval) {
      duration += interval;
      return this;
    }

    internal Sequence insertCallback(float at, TweenCallback callback) {
      duration = Math.Max(duration, at);
      return place(new Entry { at = at, callback = callback });
    }

    Sequence place(Entry entry) {
      var index = entries.FindLastIndex(e => e.at <= entry.at) + 1;
      entries.Insert(index, entry);
      return this;
    }

    internal override void render(float time, bool newLoop) {
      if (newLoop) rewindValues();
      if (time >= lastTime) {
        foreach (var e in entries.ToArray()) {
          if (killed) return;
          if (e.callback != null) {
            if (!e.fired && time >= e.at) {
              e.fired = true;
              e.callback();
            }
          }
          else if (e.tween.touched || time >= e.at) e.tween.goTo(time - e.at - e.tween.delay);
        }
      }
      else {
        for (var i = entries.Count - 1; i >= 0; i--) {
          var e = entries[i];
          if (e.callback != null) {
            if (e.at > time) e.fired = false;
          }
          else if (e.tween.touched) e.tween.goTo(time - e.at - e.tween.delay);
        }
      }
      lastTime = time;
    }

    internal override void rewindValues() {
      for (var i = entries.Count - 1; i >= 0; i--) {
        var e = entries[i];
        e.fired = false;
        e.tween?.rewind();
      }
      lastTime = 0;
    }

    internal override void kill() {
      base.kill();
      foreach (var e in entries) e.tween?.kill();
    }
  }
}

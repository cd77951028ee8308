// Replacement of the library's fun_tween TweenTimeline: elements each starting at its own time, built with a Builder
// (appended one after another or inserted at a time); played by a TweenManager or as an element of another timeline.
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.beltelor.TLPLib.Tween.fun_tween {
  public sealed class TweenTimeline : ITweenTimeline {
    struct Effect {
      public readonly float startsAt;
      public readonly TweenTimelineElement element;

      public Effect(float startsAt, TweenTimelineElement element) {
        this.startsAt = startsAt;
        this.element = element;
      }

      public float endsAt => startsAt + element.duration;
    }

    readonly Effect[] effects;
    public float duration { get; }

    TweenTimeline(IEnumerable<Effect> effects, float duration) {
      this.effects = effects.OrderBy(e => e.startsAt).ToArray();
      this.duration = duration;
    }

    /// <summary>Every element the move touches, in the order of their starts (backwards: the reverse order).</summary>
    public void setRelativeTimePassed(
      float previousTimePassed, float timePassed, bool playingForwards, bool applyEffectsForRelativeTweens
    ) {
      var from = Math.Min(previousTimePassed, timePassed);
      var to = Math.Max(previousTimePassed, timePassed);
      for (var i = 0; i < effects.Length; i++) {
        var e = effects[playingForwards ? i : effects.Length - 1 - i];
        if (e.startsAt <= to && e.endsAt >= from)
          e.element.setRelativeTimePassed(
            previousTimePassed - e.startsAt, timePassed - e.startsAt, playingForwards, applyEffectsForRelativeTweens
          );
      }
    }

    public void applyStateAt(float time) {
      foreach (var e in effects) {
        if (e.startsAt > time) break;
        var local = time - e.startsAt;
        if (e.element is ITweenTimeline timeline) timeline.applyStateAt(local);
        else e.element.setRelativeTimePassed(local, local, true, false);
      }
    }

    public static Builder builder() => Builder.create();

    /// <summary>The elements all starting at once.</summary>
    public static Builder parallel(params TweenTimelineElement[] elements) => parallelEnumerable(elements);

    public static Builder parallelEnumerable(IEnumerable<TweenTimelineElement> elements) {
      var builder = Builder.create();
      foreach (var element in elements) builder.insert(0, element);
      return builder;
    }

    public sealed class Builder {
      readonly List<Effect> effects = new List<Effect>();
      /// <summary>Where the latest-ending element ends: where the next appended one starts.</summary>
      public float totalDuration { get; private set; }

      Builder() { }
      public static Builder create() => new Builder();

      public Builder insert(float at, TweenTimelineElement element) {
        effects.Add(new Effect(at, element));
        totalDuration = Math.Max(totalDuration, at + element.duration);
        return this;
      }

      public Builder append(TweenTimelineElement element) => insert(totalDuration, element);

      public TweenTimeline build() => new TweenTimeline(effects, totalDuration);
    }
  }
}

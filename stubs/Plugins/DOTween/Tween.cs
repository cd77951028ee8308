// Stand-in for DOTween's Tween: a timeline of one or more loops after a delay, eased, played on the engine's frames
// (scaled time, or unscaled after SetUpdate(true)). A tween whose target object is destroyed is killed.
using System;
using UnityEngine;

namespace DG.Tweening {
  public abstract class Tween {
    internal UnityEngine.Object target;
    internal float duration, delay, elapsedDelay;
    internal int loops = 1;
    internal LoopType loopType;
    internal Ease ease = Ease.OutQuad;
    internal bool unscaled, autoKill = true, isBackwards, playing = true, killed, inSequence, touched, completed;
    internal TweenCallback onComplete;
    // Time past the delay, all loops together, and the loop it falls in.
    internal float position;
    int currentLoop;

    internal bool infinite => loops < 0;
    internal float fullDuration => infinite ? float.PositiveInfinity : duration * loops;

    /// <summary>Sets the values for this time within a loop (loops, yoyo and ease already applied). A new loop
    /// starts over from the start.</summary>
    internal abstract void render(float time, bool newLoop);
    /// <summary>Puts everything back at the start, firing nothing.</summary>
    internal abstract void rewindValues();

    internal void step() {
      if (killed || !playing) return;
      if (!ReferenceEquals(target, null) && target == null) {
        kill();
        return;
      }
      var dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
      if (isBackwards) {
        goTo(position - dt);
        if (position <= 0) playing = false;
        return;
      }
      if (elapsedDelay < delay) {
        elapsedDelay += dt;
        if (elapsedDelay < delay) return;
        dt = elapsedDelay - delay;
        elapsedDelay = delay;
      }
      goTo(position + dt);
    }

    /// <summary>Moves to the time past the delay; reaching the end of the last loop completes the tween.</summary>
    internal void goTo(float to) {
      touched = true;
      to = Math.Max(0f, Math.Min(to, fullDuration));
      int loop;
      float t;
      if (duration <= 0) {
        loop = 0;
        t = 0;
      }
      else {
        loop = (int) Math.Floor(to / duration);
        if (!infinite && loop >= loops) loop = loops - 1;
        t = to - loop * duration;
      }
      if (loop > currentLoop) {
        for (var l = currentLoop; l < loop; l++) render(loopTime(l, duration), false);
        render(loopTime(loop, t), true);
      }
      else render(loopTime(loop, t), false);
      currentLoop = loop;
      position = to;

      var atEnd = !infinite && to >= fullDuration;
      if (!atEnd) completed = false;
      else if (!completed) {
        completed = true;
        if (!inSequence) playing = false;
        onComplete?.Invoke();
        if (!inSequence && completed && autoKill) kill();
      }
    }

    float loopTime(int loop, float t) {
      if (duration <= 0) return 0;
      var raw = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - t : t;
      return duration * EaseCurves.evaluate(ease, raw / duration);
    }

    internal void rewind() {
      rewindValues();
      position = 0;
      currentLoop = 0;
      completed = false;
    }

    internal void restart(bool includeDelay) {
      if (killed) return;
      rewind();
      elapsedDelay = includeDelay ? 0 : delay;
      isBackwards = false;
      playing = true;
    }

    /// <summary>Goes to the end. A tween that loops for ever goes to the end of its loop and pauses.</summary>
    internal void complete() {
      if (killed) return;
      elapsedDelay = delay;
      if (!infinite) {
        goTo(fullDuration);
        return;
      }
      render(loopTime(currentLoop, duration), false);
      position = (currentLoop + 1) * duration;
      playing = false;
    }

    internal virtual void kill() {
      killed = true;
      playing = false;
    }
  }
}

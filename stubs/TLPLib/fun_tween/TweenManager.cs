// Replacement of the library's fun_tween TweenManager: plays a timeline on the engine's frames (through the library's
// ASync), forwards or backwards, looping as set, at its own time scale; tells when a playback starts and ends.
using System;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.TLPLib.Tween.fun_tween {
  public sealed class TweenManager : IDisposable {
    /// <summary>How many passes over the timeline a playback makes; yo-yo passes go back the way the last one came.</summary>
    [Serializable]
    public struct Loop {
      public enum Mode { Normal, YoYo }

      /// <summary>Passes over the timeline; 0 for ever.</summary>
      [SerializeField] uint _times;
      [SerializeField] Mode _mode;

      public Loop(uint times, Mode mode) {
        _times = times;
        _mode = mode;
      }

      public uint times => _times;
      public Mode mode => _mode;
      public bool isForever => _times == 0;

      public static readonly Loop
        single = new Loop(1, Mode.Normal),
        singleYoYo = new Loop(2, Mode.YoYo),
        foreverYoYo = new Loop(0, Mode.YoYo);
    }

    public readonly ITweenTimeline timeline;
    public readonly Loop looping;
    readonly float delay, loopDelay;
    /// <summary>Timeline seconds per second of game time.</summary>
    public float timescale = 1;

    readonly Subject<TweenManager> _onStart = new Subject<TweenManager>(), _onEnd = new Subject<TweenManager>();
    /// <summary>A playback began from the start of its direction.</summary>
    public Reactive.IObservable<TweenManager> onStart => _onStart;
    /// <summary>A playback made all its passes.</summary>
    public Reactive.IObservable<TweenManager> onEnd => _onEnd;

    bool forwards = true, passForwards = true, finished = true, playing;
    uint passesDone;
    float time, waitLeft;
    int generation;

    /// <param name="delay">waited before each playback</param>
    /// <param name="loopDelay">waited before each pass after the first</param>
    public TweenManager(ITweenTimeline timeline, Loop looping, TweenTime delay, float loopDelay) {
      this.timeline = timeline;
      this.looping = looping;
      this.delay = delay.seconds;
      this.loopDelay = loopDelay;
    }

    /// <summary>
    /// Plays towards the timeline's end (forwards) or its start from where it is; from the far end when the last
    /// playback had ended (or none began), which sets the state there at once.
    /// </summary>
    public TweenManager play(bool forwards = true) {
      if (finished) restart(forwards);
      else if (forwards != this.forwards) reverse();
      if (!playing) {
        playing = true;
        var gen = ++generation;
        ASync.EveryFrame(() => step(gen));
      }
      return this;
    }

    /// <summary>Pauses where it is; play goes on from there.</summary>
    public TweenManager stop() {
      playing = false;
      generation++;
      return this;
    }

    /// <summary>Turns the direction: a playing manager goes back the way it came; a stopped one stays put.</summary>
    public TweenManager reverse() {
      forwards = !forwards;
      passForwards = !passForwards;
      return this;
    }

    public TweenManager addOnEndCallback(Action<TweenManager> callback) {
      _onEnd.subscribe(NoOpDisposableTracker.instance, callback);
      return this;
    }

    public void Dispose() => stop();

    void restart(bool forwards) {
      this.forwards = passForwards = forwards;
      finished = false;
      passesDone = 0;
      waitLeft = delay;
      _onStart.push(this);
      startPass();
    }

    /// <summary>Sets the state at the start of a pass, running its callbacks there.</summary>
    void startPass() {
      time = passForwards ? 0 : timeline.duration;
      timeline.setRelativeTimePassed(passForwards ? time - 1 : time + 1, time, passForwards, true);
    }

    bool step(int gen) {
      var left = Time.deltaTime * timescale;
      while (left > 0 && gen == generation) {
        if (waitLeft > 0) {
          var waited = Math.Min(waitLeft, left);
          waitLeft -= waited;
          left -= waited;
          continue;
        }
        var end = passForwards ? timeline.duration : 0;
        var remaining = Math.Abs(end - time);
        var next = remaining <= left ? end : time + (passForwards ? left : -left);
        left -= Math.Min(remaining, left);
        timeline.setRelativeTimePassed(time, next, passForwards, true);
        time = next;
        if (time != end || gen != generation) break;

        passesDone++;
        if (!looping.isForever && passesDone >= looping.times) {
          finished = true;
          playing = false;
          generation++;
          _onEnd.push(this);
          return false;
        }
        waitLeft = loopDelay;
        if (looping.mode == Loop.Mode.YoYo) passForwards = !passForwards;
        else startPass();
        // A timeline without length makes one pass a frame.
        if (timeline.duration <= 0) break;
      }
      return gen == generation;
    }
  }
}

// Replacement of the library's TimeContext: which clock a timed routine follows.
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public sealed class TimeContext {
    /// <summary>Real time, not slowed or stopped with the game's time scale (a pause). On a device it also stops
    /// while a full-screen ad shows; no ad shows over the game here, so it is the engine's unscaled clock.</summary>
    public static readonly TimeContext realTimeButPauseWhenAdIsShowing = new TimeContext(() => Time.unscaledTime);

    readonly Func<float> now;

    TimeContext(Func<float> now) { this.now = now; }

    /// <summary>Seconds on this clock.</summary>
    public float passedSeconds => now();
  }
}

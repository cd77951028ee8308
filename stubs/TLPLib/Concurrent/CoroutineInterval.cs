// Replacement of the library's CoroutineInterval: inside a coroutine, gives the progress of a duration once a
// frame (yield after each), from 0 until the duration has passed.
using System.Collections;
using System.Collections.Generic;
using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public struct CoroutineInterval : IEnumerable<Percentage> {
    readonly Duration duration;
    readonly TimeContext timeContext;

    /// <summary>On the game's time.</summary>
    public CoroutineInterval(Duration duration) : this(duration, null) { }

    public CoroutineInterval(Duration duration, TimeContext timeContext) {
      this.duration = duration;
      this.timeContext = timeContext;
    }

    float now => timeContext?.passedSeconds ?? Time.time;

    public IEnumerator<Percentage> GetEnumerator() {
      var start = now;
      var seconds = duration.seconds;
      while (now - start < seconds)
        yield return new Percentage(Mathf.Clamp01((now - start) / seconds));
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

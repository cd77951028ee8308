// Replacement of the library's CoroutineInterval: inside a coroutine, gives the progress of a duration once a
// frame (yield after each), from 0 until the duration has passed.
using System.Collections;
using System.Collections.Generic;
using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public struct CoroutineInterval : IEnumerable<Percentage> {
    readonly Duration duration;

    public CoroutineInterval(Duration duration) { this.duration = duration; }

    public IEnumerator<Percentage> GetEnumerator() {
      var start = Time.time;
      var seconds = duration.seconds;
      while (Time.time - start < seconds)
        yield return new Percentage(Mathf.Clamp01((Time.time - start) / seconds));
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

// Replacement of the library's Coroutine handle: an engine coroutine that can be stopped (also by disposing it).
using System;
using System.Collections;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public class Coroutine : IDisposable {
    readonly MonoBehaviour behaviour;
    readonly UnityEngine.Coroutine coroutine;

    /// <summary>True once the routine has ended or was stopped.</summary>
    public bool finished { get; private set; }

    public Coroutine(MonoBehaviour behaviour, IEnumerator routine) {
      this.behaviour = behaviour;
      coroutine = behaviour.StartCoroutine(run(routine));
      if (coroutine == null) finished = true;
    }

    IEnumerator run(IEnumerator routine) {
      yield return routine;
      finished = true;
    }

    public void stop() {
      if (finished) return;
      finished = true;
      if (behaviour) behaviour.StopCoroutine(coroutine);
    }

    public void Dispose() => stop();
  }
}

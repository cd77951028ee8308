// Replacement of the library's UnityCoroutine: a routine run as an engine coroutine on a script, which can be stopped
// and tells when it has run to its end.
using System;
using System.Collections;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public sealed class UnityCoroutine : Coroutine {
    readonly End end;

    /// <summary>Runs when the routine has run to its end (not when it is stopped); at once if it has already.</summary>
    public event Action onFinish {
      add => end.add(value);
      remove => end.remove(value);
    }

    public UnityCoroutine(MonoBehaviour behaviour, IEnumerator routine) : this(behaviour, routine, new End()) { }

    UnityCoroutine(MonoBehaviour behaviour, IEnumerator routine, End end) : base(behaviour, end.after(routine)) {
      this.end = end;
    }

    sealed class End {
      Action actions;
      bool ended;

      public IEnumerator after(IEnumerator routine) {
        yield return routine;
        ended = true;
        actions?.Invoke();
      }

      public void add(Action action) {
        if (ended) action();
        else actions += action;
      }

      public void remove(Action action) => actions -= action;
    }
  }
}

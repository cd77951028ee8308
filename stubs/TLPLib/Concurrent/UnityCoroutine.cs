// Replacement of the library's UnityCoroutine: a routine run on a script, telling when it has ended.
using System;
using System.Collections;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public sealed class UnityCoroutine {
    Action _onFinish;
    bool finished;

    /// <summary>Runs when the routine ends; at once when it has ended already.</summary>
    public event Action onFinish {
      add {
        if (finished) value();
        else _onFinish += value;
      }
      remove => _onFinish -= value;
    }

    public UnityCoroutine(MonoBehaviour behaviour, IEnumerator routine) => behaviour.StartCoroutine(run(routine));

    IEnumerator run(IEnumerator routine) {
      yield return routine;
      finished = true;
      _onFinish?.Invoke();
    }
  }
}

// Replacement of the library's UnityCoroutine: a routine run as an engine coroutine on a script, which can be stopped.
using System.Collections;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public sealed class UnityCoroutine : Coroutine {
    public UnityCoroutine(MonoBehaviour behaviour, IEnumerator routine) : base(behaviour, routine) { }
  }
}

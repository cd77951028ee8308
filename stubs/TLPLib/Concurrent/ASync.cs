// Replacement of the library's ASync: coroutines and delayed actions run by the library's own hidden object in the
// scene (made again when a restart of the engine has dropped it).
using System;
using System.Collections;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public static class ASync {
    static ASyncBehaviour _behaviour;

    static MonoBehaviour coroutineHelper {
      get {
        if (!_behaviour) {
          var go = new GameObject("ASync helper");
          UnityEngine.Object.DontDestroyOnLoad(go);
          _behaviour = go.AddComponent<ASyncBehaviour>();
        }
        return _behaviour;
      }
    }

    public static Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(coroutineHelper, routine);

    /// <summary>Runs <paramref name="action"/> after <paramref name="seconds"/> of game time, on the given behaviour
    /// (stopping with it) or on the library's own.</summary>
    public static Coroutine WithDelay(float seconds, Action action, MonoBehaviour behaviour = null) =>
      new Coroutine(behaviour ? behaviour : coroutineHelper, withDelay(seconds, action));

    static IEnumerator withDelay(float seconds, Action action) {
      yield return new WaitForSeconds(seconds);
      action();
    }
  }

  sealed class ASyncBehaviour : MonoBehaviour { }
}

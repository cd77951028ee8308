// Replacement of the library's ASync: runs code on the engine's frames through coroutines of a behaviour on a
// hidden object that is kept across scene loads.
using System;
using System.Collections;
using com.beltelor.TLPLib.dispose;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.beltelor.TLPLib.Concurrent {
  public static class ASync {
    static ASyncBehaviour _behaviour;

    static ASyncBehaviour behaviour {
      get {
        if (!_behaviour) {
          var go = new GameObject(nameof(ASync));
          Object.DontDestroyOnLoad(go);
          _behaviour = go.AddComponent<ASyncBehaviour>();
        }
        return _behaviour;
      }
    }

    /// <summary>Calls <paramref name="f"/> every frame from the next one on, until it returns false or the
    /// subscription ends.</summary>
    public static ISubscription EveryFrame(Fn<bool> f) {
      var b = behaviour;
      var coroutine = b.StartCoroutine(everyFrame(f));
      return new Subscription(() => { if (b) b.StopCoroutine(coroutine); });
    }

    static IEnumerator everyFrame(Fn<bool> f) {
      do yield return null;
      while (f());
    }

    sealed class ASyncBehaviour : MonoBehaviour { }
  }
}

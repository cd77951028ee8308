// Replacement of the library's ASync: runs actions later on the engine's frames, through coroutines on a given
// script or on the library's own hidden one.
using System;
using System.Collections;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public static class ASync {
    sealed class ASyncBehaviour : MonoBehaviour { }

    static MonoBehaviour _behaviour;

    /// <summary>The library's script that runs coroutines not bound to a scene object; made again when gone.</summary>
    public static MonoBehaviour behaviour {
      get {
        if (!_behaviour) {
          var go = new GameObject("ASync helper");
          UnityEngine.Object.DontDestroyOnLoad(go);
          _behaviour = go.AddComponent<ASyncBehaviour>();
        }
        return _behaviour;
      }
    }

    /// <summary>Runs the action in the next frame's Update (not if the script is disabled or gone by then).</summary>
    public static Coroutine NextFrame(MonoBehaviour behaviour, Action action) =>
      new Coroutine(behaviour, nextFrameEnumerator(action));

    public static Coroutine NextFrame(Action action) => NextFrame(behaviour, action);

    /// <summary>Runs the action after the duration, on the given script (stopping with it) or on the library's own.</summary>
    public static Coroutine WithDelay(Duration duration, Action action, MonoBehaviour behaviour = null) =>
      WithDelay(duration.seconds, action, behaviour);

    static IEnumerator nextFrameEnumerator(Action action) {
      yield return null;
      action();
    }

    /// <summary>Calls <paramref name="f"/> in every frame's Update from the next one on, until it returns false or
    /// the coroutine is stopped.</summary>
    public static Coroutine EveryFrame(Fn<bool> f) => new Coroutine(behaviour, everyFrameEnumerator(f));

    static IEnumerator everyFrameEnumerator(Fn<bool> f) {
      do yield return null;
      while (f());
    }

    /// <summary>Calls <paramref name="f"/> every that many seconds of game time, the first time after the first
    /// interval, on the given script (stopping with it), until it returns false.</summary>
    public static Coroutine EveryXSeconds(float seconds, MonoBehaviour behaviour, Fn<bool> f) =>
      new Coroutine(behaviour, everyXSecondsEnumerator(seconds, f));

    public static Coroutine EveryXSeconds(float seconds, Fn<bool> f) => EveryXSeconds(seconds, behaviour, f);

    /// <summary>As with a script, on a helper script of the game object: the object must be active to start it, and
    /// it ends when the object is deactivated or destroyed, as the engine's coroutines do.</summary>
    public static Coroutine EveryXSeconds(float seconds, GameObject go, Fn<bool> f) =>
      EveryXSeconds(seconds, go.EnsureComponent<ASyncBehaviour>(), f);

    static IEnumerator everyXSecondsEnumerator(float seconds, Fn<bool> f) {
      do yield return new WaitForSeconds(seconds);
      while (f());
    }

    public static Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(behaviour, routine);

    /// <summary>Runs the action after that many seconds of game time (or of unscaled time), on the given script
    /// (stopping with it) or on the library's own; also as <c>seconds.WithDelay(action, script)</c>.</summary>
    public static Coroutine WithDelay(
      this float seconds, Action action, MonoBehaviour behaviour = null, TimeScale timeScale = TimeScale.Unity
    ) =>
      new Coroutine(behaviour ? behaviour : ASync.behaviour, withDelayEnumerator(seconds, action, timeScale));

    static IEnumerator withDelayEnumerator(float seconds, Action action, TimeScale timeScale) {
      if (timeScale == TimeScale.Unity) yield return new WaitForSeconds(seconds);
      else {
        var end = Time.unscaledTime + seconds;
        while (Time.unscaledTime + 1e-5f < end) yield return null;
      }
      action();
    }
  }
}

// Replacement of the library's ASync: runs actions later on the engine's frames, through coroutines on a given
// script or on the library's own hidden one.
using System;
using System.Collections;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public static class ASync {
    sealed class ASyncBehaviour : MonoBehaviour { }

    /// <summary>The library's own script: it runs coroutines not bound to a scene object and tells of the engine's
    /// late updates and of the application being paused and resumed.</summary>
    public sealed class ASyncHelperBehaviour : MonoBehaviour, IMB_LateUpdate {
      readonly Reactive.Subject<Unit> _onLateUpdate = new Reactive.Subject<Unit>();
      readonly Reactive.Subject<bool> _onPause = new Reactive.Subject<bool>();
      public Reactive.IObservable<Unit> onLateUpdate => _onLateUpdate;
      public Reactive.IObservable<bool> onPause => _onPause;

      public void LateUpdate() => _onLateUpdate.push(F.unit);
      void OnApplicationPause(bool paused) => _onPause.push(paused);
    }

    static ASyncHelperBehaviour _behaviour;

    /// <summary>The library's script that runs coroutines not bound to a scene object; made again when gone.</summary>
    public static ASyncHelperBehaviour behaviour {
      get {
        if (!_behaviour) {
          var go = new GameObject("ASync helper");
          UnityEngine.Object.DontDestroyOnLoad(go);
          _behaviour = go.AddComponent<ASyncHelperBehaviour>();
        }
        return _behaviour;
      }
    }

    /// <summary>True when the application goes to the background (paused), false when it comes back.</summary>
    public static Reactive.IObservable<bool> onAppPause => behaviour.onPause;

    /// <summary>Runs the action in the next frame's Update (not if the script is disabled or gone by then).</summary>
    public static Coroutine NextFrame(MonoBehaviour behaviour, Action action) =>
      new Coroutine(behaviour, nextFrameEnumerator(action));

    public static Coroutine NextFrame(Action action) => NextFrame(behaviour, action);

    /// <summary>As above, on a helper script of the game object (not if it is deactivated or gone by then); also as
    /// <c>go.NextFrame(action)</c>.</summary>
    public static Coroutine NextFrame(this GameObject go, Action action) => NextFrame(go.EnsureComponent<ASyncBehaviour>(), action);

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

    /// <summary>As above, on the given script (stopping with it).</summary>
    public static Coroutine EveryFrame(MonoBehaviour behaviour, Fn<bool> f) =>
      new Coroutine(behaviour, everyFrameEnumerator(f));

    /// <summary>As above, on a helper script of the game object (stopping when it is deactivated or destroyed).</summary>
    public static Coroutine EveryFrame(GameObject go, Fn<bool> f) => EveryFrame(go.EnsureComponent<ASyncBehaviour>(), f);

    public static IEnumerator everyFrameEnumerator(Fn<bool> f) {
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

    /// <summary>Calls <paramref name="f"/> at once and then every frame, for as long as the routine runs.</summary>
    public static IEnumerator everyFrameEnumerator(Action f) {
      while (true) {
        f();
        yield return null;
      }
    }

    /// <summary>Does the action on each item in order, spread over the frames: <paramref name="yieldInstructions"/>
    /// frame waits come between them, evenly.</summary>
    public static IEnumerator overNYieldInstructions<A>(
      System.Collections.Generic.IList<A> items, int yieldInstructions, Action<A, int> action
    ) {
      var waited = 0;
      for (var i = 0; i < items.Count; i++) {
        var due = i * (yieldInstructions + 1) / items.Count;
        for (; waited < due && waited < yieldInstructions; waited++) yield return null;
        action(items[i], i);
      }
    }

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

// Stand-in for Unity's coroutines: yield instructions and the scheduler that steps them each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine {
  public class YieldInstruction { }

  public sealed class Coroutine : YieldInstruction {
    internal readonly MonoBehaviour owner;
    internal readonly IEnumerator routine;
    internal bool done;
    internal Coroutine waitingFor, parent;
    internal Coroutines.Phase phase;
    internal float resumeAt;
    internal bool realtime;
    internal int readyFrame;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
  }

  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public sealed class WaitForEndOfFrame : YieldInstruction { }
  public sealed class WaitForFixedUpdate : YieldInstruction { }
}

namespace UnityEngine.StandIn {
  static class Coroutines {
    internal enum Phase { FixedUpdate, Update, EndOfFrame }

    static readonly List<Coroutine> running = new List<Coroutine>();

    internal static void clear() => running.Clear();

    internal static Coroutine start(MonoBehaviour owner, IEnumerator routine) {
      if (routine == null) throw new NullReferenceException("routine is null");
      if (!owner.gameObject.activeInHierarchy) {
        Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
        return null;
      }
      var c = new Coroutine(owner, routine);
      running.Add(c);
      step(c);
      return c;
    }

    internal static void stop(Coroutine c) {
      if (c == null || c.done) return;
      c.done = true;
      running.Remove(c);
      if (c.waitingFor != null && c.waitingFor.parent == c) stop(c.waitingFor);
    }

    internal static void stop(MonoBehaviour owner, IEnumerator routine) {
      foreach (var c in running.ToArray())
        if (c.owner == owner && ReferenceEquals(c.routine, routine)) stop(c);
    }

    internal static void stopAll(MonoBehaviour owner) {
      foreach (var c in running.ToArray())
        if (ReferenceEquals(c.owner, owner)) stop(c);
    }

    /// <summary>Resumes every coroutine whose wait ends in this phase.</summary>
    internal static void resume(Phase phase) {
      foreach (var c in running.ToArray()) {
        if (c.done || c.waitingFor != null || c.phase != phase || c.readyFrame > Time.frameCount) continue;
        var now = c.realtime ? Time.unscaledTime : Time.time;
        if (now + 1e-5f < c.resumeAt) continue;
        step(c);
      }
    }

    static void step(Coroutine c) {
      bool more;
      try {
        more = c.routine.MoveNext();
      }
      catch (Exception e) {
        EngineLoop.report(e);
        more = false;
      }
      if (c.done) return;
      if (!more) {
        finish(c);
        return;
      }
      wait(c, c.routine.Current);
    }

    static void wait(Coroutine c, object instruction) {
      c.resumeAt = 0;
      c.realtime = false;
      c.phase = Phase.Update;
      c.readyFrame = Time.frameCount + 1;
      // Any other yielded value waits one frame, while Unity waits on an AsyncOperation until it
      // completes.
      switch (instruction) {
        case WaitForSeconds w:
          c.resumeAt = Time.time + w.seconds;
          break;
        case WaitForFixedUpdate _:
          c.phase = Phase.FixedUpdate;
          break;
        case WaitForEndOfFrame _:
          c.phase = Phase.EndOfFrame;
          c.readyFrame = Time.frameCount;
          break;
        case Coroutine child:
          if (!child.done) c.waitingFor = child;
          break;
        case IEnumerator nested:
          var sub = new Coroutine(c.owner, nested) { parent = c };
          running.Add(sub);
          c.waitingFor = sub;
          step(sub);
          break;
      }
    }

    static void finish(Coroutine c) {
      c.done = true;
      running.Remove(c);
      foreach (var waiting in running.ToArray())
        if (waiting.waitingFor == c) {
          waiting.waitingFor = null;
          step(waiting);
        }
    }
  }
}

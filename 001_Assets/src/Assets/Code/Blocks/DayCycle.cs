/*
 * Runs a looping day and night state machine: Day, DayToNight, Night, NightToDay, then Day again,
 * each state scheduling the next after a duration from the bindings. Entering a state starts the
 * spawners bound to it and clears creatures of spawners set to die on it, and the transition
 * states play or reverse every tracked transition tween. Transition components are added and
 * removed as they enable and disable. Disposing the single tracker stops those tweens and the
 * pending state delay.
 */
using System;
using System.Collections.Generic;
using Code.Blocks;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
  public class DayCycle : IDisposable {
    public const State defaultDayCycleState = State.NightToDay;
    
    public enum State : byte { Day, DayToNight, Night, NightToDay }
    public static class State_ {
      /// <summary>
      /// As for creature types, each state is saved as its position byte, 0 to 3.
      /// </summary>
      public static readonly ISerializedRW<State> rw = SerializedRW.byte_.map(
        byte_ => EnumUtils.checkOpt((State) byte_),
        dcs => (byte) dcs
      );
    }

    [Serializable]
    public class StateOption : UnityOption<State> {}

    public State currentState { get; private set; }

    readonly IDisposableTracker tracker = new DisposableTracker();

    public void Dispose() => tracker.Dispose();

    public DayCycle(
      [NotNull] DayCycleBindings dayCycleBindings, [NotNull] BlockGridManager manager,
      [NotNull] ActiveInstanceTracker<DayCycleTransitions> instances, State startingDayCycleState
    ) {
      var transitionsMap = new Dictionary<DayCycleTransitions, TweenManager>();
      // Sets timescale to 1 / transitionDuration, so with a duration of 4 a one-second tween takes
      // 4 seconds. Dictionary.Add throws if the same transition is reported twice without being
      // removed.
      instances.track(tracker, transition => {
        var tweenManager = transition.funTweenManager.manager;
        tweenManager.timescale = 1f / dayCycleBindings.transitionDuration;
        transitionsMap.Add(transition, tweenManager);
      }, transition => {
        if (transitionsMap.TryGetValue(transition, out var tweenManager)) {
          tweenManager.stop();
          transitionsMap.Remove(transition);
        }
        else Log.d.error("Tried to remove an unknown DayCycleTransitions", transition);
      });

      // A local captured by the closures below; bindStateChange replaces it with each new delay,
      // so the disposal subscription always disposes the latest pending one.
      IDisposable stateCoroutine = F.emptyDisposable;
      tracker.track(new Subscription(() => {
        foreach (var kv in transitionsMap) kv.Value.stop();
        stateCoroutine.Dispose();
      }));

      // Applies the initial state
      currentState = startingDayCycleState;
      // Inside changeState currentState keeps the previous state until its last line, so setting
      // it first makes it match during this initial call.
      changeState(currentState);

      void changeState(State state) {
        foreach (var spawner in dayCycleBindings.creatureSpawners) {
          // A new start happens on every entry into the spawner's runOn state, once per cycle.
          if (spawner.runOn == state) spawner.start(() => currentState, manager);

          // killUponState.value is an option, so this loop runs zero or one time.
          foreach (var s in spawner.killUponState.value)
            if (s == state)
              spawner.killCreatures();
        }

        // Durations per state: Day waits dayDuration, Night waits nightDuration, both transitions
        // wait transitionDuration. With 60, 30 and 5 one full cycle takes 100 seconds.
        switch (state) {
          case State.DayToNight:
            foreach (var transition in transitionsMap) transition.Value.play(true);
            bindStateChange(State.Night, dayCycleBindings.transitionDuration);
            break;
          case State.NightToDay:
            foreach (var transition in transitionsMap) transition.Value.play(false);
            bindStateChange(State.Day, dayCycleBindings.transitionDuration);
            break;
          case State.Day:
            bindStateChange(State.DayToNight, dayCycleBindings.dayDuration);
            break;
          case State.Night:
            foreach (var transition in transitionsMap) transition.Value.reverse();
            bindStateChange(State.NightToDay, dayCycleBindings.nightDuration);
            break;
          default:
            // Reached only by a State value outside the four members, such as a cast from an
            // unchecked byte.
            throw new ArgumentOutOfRangeException();
        }

        currentState = state;
      }

      void bindStateChange(State nextState, float duration) {
        // The previous delay is replaced without disposal; it has already fired, since firing is
        // what called changeState, or on the first call it is the empty disposable.
        stateCoroutine = ASync.WithDelay(duration, () => changeState(nextState));
      }
    }
  }
}

/*
 * Works out the player's finishing place and reports it when the race ends. Place starts at 1 and
 * goes up by one for each CarAutoPlay finished event that carries true. Each time the play state
 * reaches FINISHED, a FinishData with that place is pushed to the given action and to the optional
 * finish counter.
 */
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public static class FinishPlace {
    public static void create(
      IDisposableTracker tracker, GameObject gameObject, Option<FinishPlaceCounter> finishCounterOpt,
      bool requireFirstPlace, IRxVal<PlayScreen.PlayState> playState, System.Act<FinishData> onRaceFinishedAction
    ) {
      var onRaceFinished = new Subject<FinishData>();

      // Registered before any push can happen, so the caller's action receives every result.
      onRaceFinished.subscribe(tracker, onRaceFinishedAction);

      var place = 1u;

      // yield to allow next frame execution
      // so CarAutoPlay has time to call unHalt() in its Start()
      // which will register its destination in the ctr
      gameObject.NextFrame(() => {
        // Only cars present on that next frame are counted, so cars spawned later never raise the
        // place.
        var allCars = Object.FindObjectsOfType<CarAutoPlay>();

        foreach (var car in allCars) {
          car.finished.subscribe(tracker, b => {
            if (b) place++;
          });
        }
      });

      playState.subscribe(tracker, state => {
        if (state == PlayScreen.PlayState.FINISHED) {
          // Without requireFirstPlace this is always true; with it, two AI cars finished first
          // gives place 3 and false.
          var isFirstPlace = !(requireFirstPlace && place > 1);
          onRaceFinished.push(new FinishData(place, isFirstPlace));
        }
      });

      foreach (var finishCounter in finishCounterOpt) {
        // The counter gets the same subject, so it receives each FinishData that the action does.
        finishCounter.init(onRaceFinished);
      }
    }
  }
}

/*
 * When the event fires, places the configured object onto the current car at the given train slot,
 * with an offset and a tween time. Nothing is placed, and an error is logged, when there is no car
 * or the car is not a TrainCar.
 */
using Assets.Code.Cars;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using UnityEngine;
using static Assets.Code.Screens.PlayScreen;

namespace Assets.Code.events {
  [AddComponentMenu("")]
  public class CodeEventPlaceToTrain : CodeEvent {
    [SerializeField, Help(HelpType.None, "0 - train; [1 - n] - wagons")] int trainPlace;
    [SerializeField] GameObject objectToPlace;
    [SerializeField] Vector3 offset;
    [SerializeField] float tweenToOffsetTime;

    public override void onEvent() {
      // The cast yields none for a car of any other type, and flatMap keeps a missing car as none.
      var train = carInstance.flatMap(car => F.opt(car as TrainCar));
      if (train.isNone) Log.d.error($"Car is not {typeof(TrainCar)}", this);
      foreach (var trainCar in train) {
        trainCar.placeToTrain(objectToPlace, offset, tweenToOffsetTime, trainPlace);
      }
    }
  }
}

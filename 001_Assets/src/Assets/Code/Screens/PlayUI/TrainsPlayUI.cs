/*
 * Train variant of the standard play UI. It drives a speedometer from the car's speed on each
 * physics step and hides the tutorial object after tutorialDuration seconds. Init subscribes to
 * the component's FixedUpdate event and registers the unsubscription with its tracker.
 */
using Assets.Code.UI;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.dispose;
using UnityEngine;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Code.Screens.PlayUI {
  public class TrainsPlayUI : StandardPlayUI, IMB_FixedUpdate {
    [SerializeField, NotNull] private SpeedometerBinding speedometer;
    [SerializeField] private float maxSpeed = 40;
    [SerializeField, NotNull] private GameObject tutorialPrefab;
    [SerializeField] private float tutorialDuration = 10;
    private event System.Action onFixedUpdate;
    public void FixedUpdate() => onFixedUpdate?.Invoke();

    public class Init : StandardPlayUI.Init {
      private readonly TrainsPlayUI backing;
      private readonly BaseCar car;

      public Init(TrainsPlayUI backing, StandardPlayUIParameters parameters) : base(backing, parameters) {
        this.backing = backing;
        backing.onFixedUpdate += onFixedUpdate;

        tracker.track(new Subscription(() => {
          if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
          backing.onFixedUpdate -= onFixedUpdate;
        }));

        car = parameters.baseParameters.car;
        ASync.WithDelay(backing.tutorialDuration, () => backing.tutorialPrefab.SetActive(false), backing, TimeScale.Unity);
      }

      /// <summary>
      /// Speed as a fraction of maxSpeed: at 20 units per second with the default 40 the target is
      /// 0.5, and speeds above maxSpeed give values above 1.
      /// </summary>
      private void onFixedUpdate() => backing.speedometer.targetPercentage = car.body.velocity.magnitude / backing.maxSpeed;
    }
  }
}

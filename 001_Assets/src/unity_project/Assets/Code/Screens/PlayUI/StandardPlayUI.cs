/*
 * Base play UI for cars that may have a rocket boost and a finish place counter.
 * StandardPlayUIParameters wraps the base parameters with two callbacks: one to set controls
 * active, and one to receive the finish counter. Init clones the pause panel prefab under the
 * backing transform and hands it to the base Init. If a rocket boost module is configured, Init
 * binds it to the car's rocket boost component, or logs an error and disables it when the car has
 * none. It then passes the optional finish place counter to finishCounterInit.
 */
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Utilities;
using JetBrains.Annotations;
using System;
using Assets.Code.Utils;
using UnityEngine;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.PlayUI.Modules;
using com.beltelor.TLPLib.Logger;

namespace Assets.Code.Screens.PlayUI {
  public class StandardPlayUI : StandardPlayUIBase {
    [SerializeField, NotNull] PausePanelBindingPrefab _pausePanel;
    [SerializeField, NotNull] RocketBoostModuleOption maybeRocketBoostModule;
    [SerializeField, NotNull] FinishPlaceCounterOption finishPlaceCounter;

    public bool hasRocketBoostModule => maybeRocketBoostModule.isSome;
    public bool hasFinishPlaceCounter => finishPlaceCounter.isSome;

    public struct StandardPlayUIParameters : IEquatable<StandardPlayUIParameters> {
      public readonly StandardPlayUIBaseParameters baseParameters;
      public readonly Act<bool> setControlsActive;
      public readonly Act<Option<FinishPlaceCounter>> finishCounterInit;
      public BaseCar car => baseParameters.car;

      /// <summary>
      /// Lets these parameters be passed wherever only the base parameters are expected.
      /// </summary>
      public static implicit
        operator StandardPlayUIBaseParameters(StandardPlayUIParameters p) => p.baseParameters;

      public StandardPlayUIParameters(
        StandardPlayUIBaseParameters baseParameters,
        Act<bool> setControlsActive,
        Act<Option<FinishPlaceCounter>> finishCounterInit
      ) {
        this.baseParameters = baseParameters;
        this.setControlsActive = setControlsActive;
        this.finishCounterInit = finishCounterInit;
      }

      public override string ToString() => $"{nameof(StandardPlayUIParameters)}" +
        $"({nameof(baseParameters)}: {baseParameters}, {nameof(setControlsActive)}: {setControlsActive}, " +
        $"{nameof(finishCounterInit)}: {finishCounterInit})";

      /// <summary>
      /// Each field is folded in with multiplier 397, and null callbacks count as 0; unchecked lets
      /// the multiplication wrap instead of throwing.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ baseParameters.GetHashCode();
          hashCode = (hashCode * 397) ^ (setControlsActive == null ? 0 : setControlsActive.GetHashCode());
          hashCode = (hashCode * 397) ^ (finishCounterInit == null ? 0 : finishCounterInit.GetHashCode());
          return hashCode;
        }
      }

      /// <summary>
      /// Equal only when the base parameters and both callbacks are each equal.
      /// </summary>
      public bool Equals(StandardPlayUIParameters other) =>
        baseParameters.Equals(other.baseParameters) &&
        setControlsActive.Equals(other.setControlsActive) &&
        finishCounterInit.Equals(other.finishCounterInit);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is StandardPlayUIParameters && Equals((StandardPlayUIParameters) obj);
      }

      public static bool operator ==(StandardPlayUIParameters left, StandardPlayUIParameters right) =>
        left.Equals(right);

      public static bool operator !=(StandardPlayUIParameters left, StandardPlayUIParameters right) =>
        !left.Equals(right);
    }

    /// <summary>
    /// A concrete non-generic subclass is needed because Unity does not serialize generic types as
    /// fields directly.
    /// </summary>
    [Serializable]
    public class PausePanelBindingPrefab : TagPrefab<PausePanelBinding> { }

    public class Init : StandardPlayUIBase.Init {
      public Init(StandardPlayUI backing, StandardPlayUIParameters parameters) :
        base(
          backing, parameters.baseParameters,
          backing._pausePanel.prefab.clone(null, null, backing.transform)
        ) {
        // Iterating the option runs the body at most once, and only when a module is configured.
        foreach (var rocketBoostModule in backing.maybeRocketBoostModule.value) {
          var car = parameters.baseParameters.car;
          if (car.maybeRocketBoostComponent.valueOut(out var rocketBoostComponent))
            rocketBoostModule.bind(rocketBoostComponent, parameters.setControlsActive, actionsActive);
          else {
            Log.d.error($"Car {car} did not have {nameof(car.maybeRocketBoostComponent)}, " +
                  $"while play ui {this} required it!", backing);
            rocketBoostModule.disable();
          }
        }

        // Called whether or not a counter is configured; the callback receives an empty option
        // when there is none.
        parameters.finishCounterInit(backing.finishPlaceCounter.value);
      }
    }
  }
}

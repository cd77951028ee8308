/*
 * Exposes public, implicitly used entry points that act on the current car or on the current play
 * screen level. Car methods read the car from PlayScreen.rxCarInstance on every call, while level
 * methods loop over PlayScreen.instance, act on its first value and return at once. When the car,
 * its health or the level is absent, an error naming this component and the attempted call is
 * logged, and the action is skipped. No state is kept between calls, so the methods can be called
 * in any order.
 */
using Assets.Code.Cars;
using Assets.Code.Screens;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  public class CarFunctions : MonoBehaviour {
    /// <summary>
    /// Reading the reactive value on each access means every call sees whichever car is current at
    /// that moment rather than a cached one.
    /// </summary>
    static IRxVal<Option<BaseCar>> rxCarOpt => PlayScreen.rxCarInstance;
    static Option<BaseCar> carOpt => rxCarOpt.value;

    [UsedImplicitly]
    public void setControlsActive(bool active) {
      // Looping over an Option runs the body at most once; the early return means the error after
      // the loop is logged only when PlayScreen.instance has no value.
      foreach (var level in PlayScreen.instance) {
        level.setControlsActive(active, active, actions: active);
        return;
      }
      logPlayScreenEmptyError($"{nameof(setControlsActive)}({active})");
    }

    [UsedImplicitly]
    public void lockWheelPositions(bool locked) {
      var carOpt = CarFunctions.carOpt;
      // Logging does not stop the method; on None the following loop simply runs zero times.
      if (carOpt.isNone) logNoCarError($"{nameof(lockWheelPositions)}({locked})");
      // Cars that are not BaseCarWithWheels become null through the cast and are skipped by the
      // null-conditional call, without any log.
      foreach (var car in carOpt)
        (car as BaseCarWithWheels)?.lockWheelPositions(locked);
    }

    [UsedImplicitly]
    public void setMaterial(Material mat) {
      var carOpt = CarFunctions.carOpt;
      if (carOpt.isNone) logNoCarError($"{nameof(setMaterial)}({mat})");
      foreach (var car in carOpt)
        car.setMaterial(mat);
    }

    [UsedImplicitly]
    public void restoreMaterial() {
      var carOpt = CarFunctions.carOpt;
      if (carOpt.isNone) logNoCarError($"{nameof(restoreMaterial)}()");
      foreach (var car in carOpt)
        car.restoreMaterial();
    }

    [UsedImplicitly]
    public void gameOver() {
      var carOpt = CarFunctions.carOpt;
      if (carOpt.isNone) logNoCarError($"{nameof(gameOver)}()");
      foreach (var car in carOpt)
        car.lost = true;
    }

    /// <summary>
    /// For a component named Foo with no car, setMaterial logs "CarFunctions(Foo) -
    /// setMaterial(mat): no car instance found!".
    /// </summary>
    void logError(string prefix, string error) {
      Log.d.error($"{nameof(CarFunctions)}({name}) - {prefix}: {error}");
    }

    void logNoCarError(string prefix) => logError(prefix, "no car instance found!");
    void logNoCarHpError(string prefix) => logError(prefix, "car does not have HP!");
    void logPlayScreenEmptyError(string prefix) => logError(prefix, $"{nameof(PlayScreen)} is empty!");

    [UsedImplicitly]
    public void setCameraMove(bool move) {
      foreach (var level in PlayScreen.instance) {
        level.moveCamera = move;
        return;
      }
      logPlayScreenEmptyError($"{nameof(setCameraMove)}({move})");
    }

    [UsedImplicitly]
    public void setCameraMoveSpeed(float speed) {
      foreach (var level in PlayScreen.instance) {
        // Wrapping the speed in Some marks it as a custom override; the matching reset method
        // below stores None instead.
        level.customCameraMoveSpeed = speed.some();
        return;
      }
      logPlayScreenEmptyError($"{nameof(setCameraMoveSpeed)}({speed})");
    }

    [UsedImplicitly]
    public void resetCameraMoveSpeed() {
      foreach (var level in PlayScreen.instance) {
        level.customCameraMoveSpeed = F.none<float>();
        return;
      }
      logPlayScreenEmptyError(nameof(resetCameraMoveSpeed));
    }


    [UsedImplicitly]
    public void setCameraZoom(float value) {
      foreach (var level in PlayScreen.instance) {
        level.customCameraZoom = value.some();
        return;
      }
      logPlayScreenEmptyError($"{nameof(setCameraZoom)}({value})");
    }

    [UsedImplicitly]
    public void resetCameraZoom() {
      foreach (var level in PlayScreen.instance) {
        level.customCameraZoom = F.none<float>();
        return;
      }
      logPlayScreenEmptyError(nameof(resetCameraZoom));
    }

    [UsedImplicitly]
    public void setCameraZoomSpeed(float value) {
      foreach (var level in PlayScreen.instance) {
        level.customCameraZoomSpeed = value.some();
        return;
      }
      logPlayScreenEmptyError($"{nameof(setCameraZoomSpeed)}({value})");
    }

    [UsedImplicitly]
    public void resetCameraZoomSpeed() {
      foreach (var level in PlayScreen.instance) {
        level.customCameraZoomSpeed = F.none<float>();
        return;
      }
      logPlayScreenEmptyError(nameof(resetCameraZoomSpeed));
    }

    [UsedImplicitly]
    public void fadeOut(float time) {
      var carOpt = CarFunctions.carOpt;
      if (carOpt.isNone) logNoCarError($"{nameof(fadeOut)}({time})");
      // flatMap yields None when a car exists but has no player car, and that case is skipped
      // without logging.
      foreach (var playerCar in carOpt.flatMap(a => a.maybePlayerCar))
        playerCar.sprites.fadeOut(time);
    }

    [UsedImplicitly]
    public void fadeIn(float time) {
      var carOpt = CarFunctions.carOpt;
      if (carOpt.isNone) logNoCarError($"{nameof(fadeIn)}({time})");
      foreach (var playerCar in carOpt.flatMap(a => a.maybePlayerCar))
        playerCar.sprites.fadeIn(time);
    }

    [UsedImplicitly]
    public void setHealth(int hp) {
      var carOpt = CarFunctions.carOpt;
      if (carOpt.isNone) logNoCarError($"{nameof(setHealth)}({hp})");
      foreach (var car in carOpt) {
        var healthOpt = car.healthOpt;
        // The health check runs only inside the car loop, so a missing car logs just the no-car
        // error.
        if (healthOpt.isNone) logNoCarHpError($"{nameof(setHealth)}({hp})");
        foreach (var health in healthOpt)
          health.currentHealth.value = hp.toUIntClamped();
      }
    }

    [UsedImplicitly]
    public void addHealth(int hpToAdd) {
      var maybeCar = carOpt;

      if (maybeCar.isNone) logNoCarError($"{nameof(addHealth)}({hpToAdd})");
      // voidFold runs its first branch on None, so with no car both the no-car and the no-HP
      // errors are logged.
      maybeCar.flatMap(a => a.healthOpt)
        .voidFold(
          () => logNoCarHpError($"{nameof(addHealth)}({hpToAdd})"),
          hp => hp.addHealth(hpToAdd)
        );
    }
    
    [UsedImplicitly]
    public void setDragonActive(bool active) {
      var maybeCar = carOpt;
      // The cast inside map turns a non-dragon car into Some(null), so dragonOpt is None only when
      // there is no car at all.
      var dragonOpt = maybeCar.map(car => car as DragonCar);
      if (dragonOpt.isNone) logNoCarError($"{nameof(setDragonActive)}({active})");
      foreach (var dragon in dragonOpt) {
        // The null-conditional call skips non-dragon cars without logging.
        dragon?.setMovingActive(active);
      }
    }
  }
}

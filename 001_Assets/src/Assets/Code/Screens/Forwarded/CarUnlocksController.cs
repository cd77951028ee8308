using System;
using Assets.Code.Configuration;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Code.Screens.Forwarded {
  /// <summary>
  /// The timer of the car unlock slot, shared by all worlds: after a car is unlocked, the next one can be unlocked
  /// once the cooldown has passed, or at once for a price that falls as the cooldown runs out (or by watching a
  /// video). The time the next car is available is saved.
  /// </summary>
  public class CarUnlocksController {
    public readonly NewCarUnlockingModelCfg config;
    readonly Fn<bool> anyCarsLeftToUnlock;
    readonly PrefVal<DateTime> _carAvailableAt;
    readonly PrefVal<int> _unlockedCarTimes;

    /// <summary>When the next car can be unlocked for free.</summary>
    public IRxVal<DateTime> carAvailableAt => _carAvailableAt;
    /// <summary>How many cars the player unlocked through the slot.</summary>
    public IRxVal<int> unlockedCarTimes => _unlockedCarTimes;

    public CarUnlocksController(
      NewCarUnlockingModelCfg config, Fn<bool> anyCarsLeftToUnlock,
      LocalNotifications notifications, LORVARELAnalytics analytics
    ) {
      this.config = config;
      this.anyCarsLeftToUnlock = anyCarsLeftToUnlock;
      _carAvailableAt = PrefVal.player.dateTime("car-unlock-available-at", new DateTime(2000, 1, 1));
      _unlockedCarTimes = PrefVal.player.integer("car-unlock-times", 0);
    }

    /// <summary>The time left until the next car is free; zero once it is.</summary>
    public Duration remainingUnlockTime {
      get {
        var left = _carAvailableAt.value - DateTime.Now;
        return left <= TimeSpan.Zero ? new Duration(0) : new Duration((int) Math.Ceiling(left.TotalMilliseconds));
      }
    }

    /// <summary>The coins it costs to unlock the next car now.</summary>
    public int currentPrice => config.carUnlockPrice(remainingUnlockTime);

    /// <summary>Makes the next car free at once (it was paid for, or a video was watched).</summary>
    public void setTimerToZero() => _carAvailableAt.value = DateTime.Now;

    /// <summary>A car was unlocked through the slot: the cooldown starts again for the next one.</summary>
    public void carUnlocked() {
      _unlockedCarTimes.value += 1;
      _carAvailableAt.value = DateTime.Now + (TimeSpan) config.carUnlockCooldown;
      checkIfThereAreCarsAvailable();
    }

    /// <summary>When no car is left to unlock anywhere, the timer stops: nothing is waiting to be unlocked.</summary>
    public void checkIfThereAreCarsAvailable() {
      if (!anyCarsLeftToUnlock()) _carAvailableAt.value = DateTime.Now;
    }
  }
}

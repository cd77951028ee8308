/*
 * Models the price of unlocking a car early as a function of how much of a cooldown remains, and
 * reads that model from configuration. carUnlockPrice turns the remaining time into a fraction of
 * the full cooldown and indexes the configured range with it. The static parser builds the struct
 * from two keys.
 */
using System;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;
using Range = com.beltelor.TLPLib.Data.Range;

#nullable enable

namespace Assets.Code.Configuration {
  [Serializable]
  public struct NewCarUnlockingModelCfg {
    public Duration carUnlockCooldown;
    public Range carUnlockPriceRange;

    public NewCarUnlockingModelCfg(Duration carUnlockCooldown, Range carUnlockPriceRange) {
      this.carUnlockCooldown = carUnlockCooldown;
      this.carUnlockPriceRange = carUnlockPriceRange;
    }

    /// <summary>
    /// For a 60-minute cooldown with 15 minutes left, the fraction is 900000 / 3600000 = 0.25,
    /// which becomes the Percentage that picks a value from carUnlockPriceRange. Both millis values
    /// are cast to float first, so the division is not truncated to a whole number.
    /// </summary>
    public int carUnlockPrice(Duration timeRemaining)
      => carUnlockPriceRange[new Percentage((float) timeRemaining.millis / (float) carUnlockCooldown.millis)];

    public override string ToString() =>
      $"{nameof(NewCarUnlockingModelCfg)}[" +
      $"{nameof(carUnlockCooldown)}: {carUnlockCooldown}, " +
      $"{nameof(carUnlockPriceRange)}: {carUnlockPriceRange}" +
      "]";

    /// <summary>
    /// Reads car-unlock-cooldown with the Duration config parser and car-unlock-price-range through
    /// getIRange; the lambda's first argument is ignored.
    /// </summary>
    public static readonly Config.Parser<object, NewCarUnlockingModelCfg> parser =
      Config.configParser.flatMapTry((_, cfg) => new NewCarUnlockingModelCfg(
          cfg.get("car-unlock-cooldown", Duration.configParser),
          cfg.getIRange("car-unlock-price-range")
        )
      );
  }
}

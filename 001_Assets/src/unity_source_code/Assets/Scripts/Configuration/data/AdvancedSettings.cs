/*
 * Holds fuel settings and the parser that reads them from configuration: a fuel cap, a wait
 * duration and a free-refill flag. All three fields are readonly, so they are fixed at
 * construction.
 */
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;
using JetBrains.Annotations;

namespace Assets.Code.Configuration 
{
  public struct AdvancedSettings {
    public readonly int maxFuel;
    public readonly Duration fuelWait;
    public readonly bool freeRefills;

    public AdvancedSettings(int maxFuel, Duration fuelWait, bool freeRefills) {
      this.maxFuel = maxFuel;
      this.fuelWait = fuelWait;
      this.freeRefills = freeRefills;
    }

    public override string ToString() =>
      $"{nameof(AdvancedSettings)}[{nameof(maxFuel)}: {maxFuel}, " +
      $"{nameof(fuelWait)}: {fuelWait}, " +
      $"{nameof(freeRefills)}: {freeRefills}, " +
      "]";

    /// <summary>
    /// fuel-wait-seconds is read as a whole number of seconds and converted to a Duration here, so
    /// 90 in the config gives a 90-second fuelWait.
    /// </summary>
    public static readonly Config.Parser<object, AdvancedSettings> parser =
      Config.configParser.flatMapTry((name, cfg) => new AdvancedSettings(
        cfg.getInt("max-fuel"),
        Duration.fromSeconds(cfg.getInt("fuel-wait-seconds")),
        cfg.getBool("free-refills")
      ));
  }
}

using Assets.Code.MiniGames;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Configuration {
  /// <summary>The config of one flavour of the game (kids racer, pony, advanced moto), next to the common config.</summary>
  public interface IGameSpecificConfig {
    /// <summary>Mini games settings; None when the flavour has no mini games.</summary>
    Option<MiniGamesCfg> miniGames { get; }
  }
}

/*
 * Supplies one shared game-specific config for games without their own settings; its miniGames
 * property always returns None.
 */
using com.beltelor.LORVARELGame.Init;
using com.beltelor.TLPLib.Functional;
using Assets.Code.MiniGames;

namespace Assets.Code.Configuration {
  public class NoGameSpecificConfig : IGameSpecificConfig, IImmediateConfig {
    private NoGameSpecificConfig() { }

    public static NoGameSpecificConfig instance = new NoGameSpecificConfig();
    public Option<MiniGamesCfg> miniGames { get { return Option<MiniGamesCfg>.None; } }
  }
}

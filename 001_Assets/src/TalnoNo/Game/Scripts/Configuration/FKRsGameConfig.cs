/*
 * Wraps parsed FKRsGameCfgData in an object that implements IGameSpecificConfig and
 * IImmediateConfig. The static parser reuses FKRsGameCfgData.parser and maps each parsed result
 * into a new FKRsGameConfig, so all key reading lives in the data type. Each property forwards to
 * the stored data on every read and adds no logic of its own.
 */
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using Assets.Code.GameType;
using Assets.Code.MiniGames;
using Assets.Code.Screens.enums;

namespace Assets.Code.Configuration {
  public sealed class FKRsGameConfig : IGameSpecificConfig, IImmediateConfig {
    public const uint version = 4;

    public static readonly CfgSubVer subversion = new CfgSubVer(6);

    public static readonly Config.Parser<object, FKRsGameConfig> parser =
      FKRsGameCfgData.parser.map((_, data) => new FKRsGameConfig(data));

    public readonly FKRsGameCfgData data;

    public CarSelectCfg carSelectCfg { get { return data.carSelectCfg; } }
    public GeneralGameSettingsKids generalKids { get { return data.generalKids; } }
    public CoinsSettings coins { get { return data.coins; } }
    public LevelFinishRewards levelFinishSettings { get { return data.levelFinishSettings; } }
    public Option<MiniGamesCfg> miniGames { get { return data.miniGamesCfg; } }

    public Option<CarCustomizationCfg> carCustomization { get { return data.carCustomizationCfg; } }

    public FKRsGameConfig(FKRsGameCfgData data) { this.data = data; }
    public override string ToString() { return $"FKRsGameConfig[data: {data}]"; }
  }
}

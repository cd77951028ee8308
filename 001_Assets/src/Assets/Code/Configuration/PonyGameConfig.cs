using UnityEngine;
using Assets.Code.GameType;
using Assets.Code.MiniGames;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.unity_serialization;

namespace Assets.Code.Configuration {
  public class PonyGameConfig : IGameSpecificConfig, IImmediateConfig {
    private PonyGameConfig() { }
    public static readonly PonyGameConfig instance = new PonyGameConfig();
    public Option<MiniGamesCfg> miniGames { get; } = F.some(default(MiniGamesCfg));
  }
}

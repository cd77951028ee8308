/*
 * Provides the single PonyGameConfig instance through a private constructor and a static readonly
 * field. Unlike NoGameSpecificConfig, miniGames is Some wrapping default(MiniGamesCfg), set once
 * by the auto-property initializer. Callers therefore get a present value rather than None.
 */
using UnityEngine;
using Assets.Code.GameType;
using Assets.Code.MiniGames;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.unity_serialization;

namespace Assets.Code.Configuration {
  public class PonyGameConfig : IGameSpecificConfig, IImmediateConfig {
    private PonyGameConfig() { }
    public static readonly PonyGameConfig instance = new PonyGameConfig();
    public Option<MiniGamesCfg> miniGames { get; } = F.some(default(MiniGamesCfg));
  }
}

/*
 * Per-game data for the Pony game type: mini-game data comes from a required serialized option,
 * customization data is always none, and the first-time experience is always off.
 */
using Assets.Code.Cars.Customizable;
using Assets.Code.MiniGames;
using Assets.Code.Screens;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.GameType {
  public class DataForGameTypePony : DataForGameType {
    [SerializeField, NotNull] UnityOptionMiniGames _miniGamesData;
    /// <summary>
    /// Customize screen prefab assigned in the inspector.
    /// </summary>
    public PonyCustomizeScreen ponyScreenPrefab;
    
    public override Option<MiniGames.MiniGamesData> miniGamesData => 
      _miniGamesData;

    public override Option<CustomizationData> customizationData => 
      F.none<CustomizationData>();

    public override UseFirstTimeExperience useFirstTimeExperience =>
      new UseFirstTimeExperience(false);
  }
}

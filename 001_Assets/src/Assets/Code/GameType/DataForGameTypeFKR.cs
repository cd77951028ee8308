/*
 * Serialized per-game data for the FKR game type, exposed through read-only properties and
 * overrides of DataForGameType. It covers mini-game, customization, currency, config-fallback and
 * item options set in the inspector. Its purchase list extends the base list with one entry per
 * coin pack in the currency module. The first-time-experience flag defaults to on.
 */
using System.Collections.Generic;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.MiniGames;
using Assets.Code.Screens.Bindings;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using static com.beltelor.TLPLib.Extensions.IEnumerableExts;

namespace Assets.Code.GameType {
  public class DataForGameTypeFKR : DataForGameType {
    /// <summary>
    /// Shown as an inspector warning on the two fields below, which hold local fallback values for
    /// settings that normally come from server configs.
    /// </summary>
    private const string warningForConfigValueOverride =
      "This value will only be used if the game won't be able to " +
      "download configs from the server. If you set this, make sure the " +
      "same settings are set in the server configuration";
    
    [SerializeField] UnityOptionMiniGames _miniGamesData;

    /// <summary>
    /// FormerlySerializedAs lets assets that saved this field under the name currencyModule keep
    /// their value when loaded.
    /// </summary>
    [SerializeField, FormerlySerializedAs("currencyModule")]
    CurrencyModule _currencyModule;

    [SerializeField, Help(HelpType.Warning, warningForConfigValueOverride)] 
    UnityOptionFloat _baseCarWinningChanceOpt;
    
    [SerializeField, Help(HelpType.Warning, warningForConfigValueOverride)] 
    UnityOptionUIntArray _guaranteedCarWinningAfterOpt;
    
    [SerializeField, NotNull] UnityOptionCustomizationData 
      _customizableCarData;
    
    [SerializeField] UnityOptionBeltarixItems _beltarixItems;
    [SerializeField] UnityOptionFkrsGameCfgDataSO _fkrDefaultConfigOverride;

    [SerializeField] bool _useFirstTimeExperience = true;

    public override Option<MiniGames.MiniGamesData> miniGamesData =>
      _miniGamesData;

    public override Option<CustomizationData> customizationData =>
      _customizableCarData.value;

    public CurrencyModule currencyModule => _currencyModule;

    public UnityOptionFloat baseCarWinningChanceOpt =>
      _baseCarWinningChanceOpt;

    public UnityOptionUIntArray guaranteedCarWinningAfterOpt =>
      _guaranteedCarWinningAfterOpt;

    /// <summary>
    /// Wraps the serialized flag in a new struct on each read; it is true unless unticked in the
    /// inspector.
    /// </summary>
    public override UseFirstTimeExperience useFirstTimeExperience =>
      new UseFirstTimeExperience(_useFirstTimeExperience);

    /// <summary>
    /// Base purchases come first, then coin packs in list order with 1-based ids, e.g. three packs
    /// give Assets.Code.GameType.DataForGameTypeFKR.buyCoin1 through buyCoin3; an empty buyCoins
    /// list leaves the base list as it is.
    /// </summary>
    public override IEnumerable<UnvalidatedIAP> allIAPs(
      IAP.Store store
    ) {
      var ret = base.allIAPs(store);

      for (var i = 0; i < currencyModule.buyCoins.Count; i++) {
        var buyCoin = currencyModule.buyCoins[i];
        ret = ret.Concat(new UnvalidatedIAP($"{typeof(DataForGameTypeFKR).FullName}.buyCoin{i + 1}", buyCoin));
      }

      return ret;
    }

    public UnityOptionBeltarixItems beltarixItems => _beltarixItems;

    public UnityOptionFkrsGameCfgDataSO fkrDefaultConfigOverride =>
      _fkrDefaultConfigOverride;
  }
}

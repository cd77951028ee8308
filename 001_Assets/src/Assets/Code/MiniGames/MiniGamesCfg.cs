/*
 * MiniGamesCfg holds the mini-games settings: where the entry button appears and whether
 * rewarded-video or banner monetization is on. The button type is read and written as a single
 * byte through a mapped serializer. The extension methods turn that type into three visibility
 * flags for the start-screen small button, the start-screen large button and world select.
 */
using System;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.MiniGames {
  /// <summary>
  /// Please modify code in a way that serialized values are not changed in any way.
  /// Only append new fields/change struct size/etc. in a way that will work.
  /// </summary>
  [Serializable]
  public struct MiniGamesCfg {
    /// <summary>
    /// Defaults to the small start-screen button plus world select, with both monetization kinds
    /// enabled.
    /// </summary>
    public static readonly MiniGamesCfg defaultCfg = new MiniGamesCfg(
      MiniGamesButtonType.StartScreenSmallAndWorldSelect,
      rewardedVideoMonetizationEnabled: true,
      bannerMonetizationEnabled: true
    );

    public MiniGamesButtonType miniGamesButtonType;
    public bool rewardedVideoMonetizationEnabled;
    public bool bannerMonetizationEnabled;

    public MiniGamesCfg(
      MiniGamesButtonType miniGamesButtonType, bool rewardedVideoMonetizationEnabled, bool bannerMonetizationEnabled
    ) {
      this.miniGamesButtonType = miniGamesButtonType;
      this.rewardedVideoMonetizationEnabled = rewardedVideoMonetizationEnabled;
      this.bannerMonetizationEnabled = bannerMonetizationEnabled;
    }
    
    /// <summary>
    /// True when either kind is on; only both false gives false.
    /// </summary>
    public bool monetizationEnabled => rewardedVideoMonetizationEnabled || bannerMonetizationEnabled;
    
    #region MiniGamesButtonType_ static class
    public static class MiniGamesButtonType_ {
      /// <summary>
      /// Any byte casts to the enum without a check, so a byte with no named member reads back as
      /// an unnamed enum value instead of failing.
      /// </summary>
      public static readonly ISerializedRW<MiniGamesButtonType> rw = SerializedRW.map(
        SerializedRW.byte_,
        b => ((MiniGamesButtonType) b).some(),
        a => (byte) a
      );
    }
    #endregion

    #region MiniGamesButtonType enum
    /// <summary>
    /// The members take the implicit values 0 to 4 and are stored as those bytes, so reordering or
    /// inserting members changes what saved bytes mean.
    /// </summary>
    public enum MiniGamesButtonType : byte {
      StartScreenSmall, StartScreenLarge, StartScreenSmallAndWorldSelect, StartScreenLargeAndWorldSelect, WorldSelectOnly
    }
    #endregion
  }

  public static class MiniGamesCfgExts {
    public static bool showStartScreenSmallButton(this MiniGamesCfg.MiniGamesButtonType miniGamesButtonType) =>
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenSmall || 
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenSmallAndWorldSelect;

    public static bool showStartScreenLargeButton(this MiniGamesCfg.MiniGamesButtonType miniGamesButtonType) =>
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenLarge ||
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenLargeAndWorldSelect;

    /// <summary>
    /// For example, WorldSelectOnly returns true here but false from both start-screen checks,
    /// while StartScreenSmallAndWorldSelect is true here and in showStartScreenSmallButton.
    /// </summary>
    public static bool showInWorldSelect(this MiniGamesCfg.MiniGamesButtonType miniGamesButtonType) =>
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenSmallAndWorldSelect ||
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenLargeAndWorldSelect ||
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.WorldSelectOnly;
  }
}

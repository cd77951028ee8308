using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;

namespace Code.Blocks {
  /// <summary>Something in the minecraft shop that is upgraded level by level with coins.</summary>
  public interface IUpgradable {
    /// <summary>The tool the player has to own before this can be upgraded; None if it needs none.</summary>
    Option<MiningTools.MiningTool> miningTool { get; }
  }

  /// <param name="Data">what the upgrade gives at a level</param>
  /// <param name="DataWithPrice">a level bought: its data and its price in coins</param>
  public interface IUpgradable<Data, DataWithPrice> : IUpgradable
    where Data : UpgradeDataWithVisual
    where DataWithPrice : LevelData<Data> {
    /// <summary>Names the saved level of this upgradable.</summary>
    string preferencesKey { get; }
    /// <summary>What the player has before buying any level.</summary>
    Data initialValue { get; }
    /// <summary>The levels to buy, in order.</summary>
    IList<DataWithPrice> levels { get; }
  }
}

using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>An upgradable set up as an asset: what the player starts with and the levels to buy.</summary>
  public abstract class Upgradable<Data, DataWithPrice> : ScriptableObject, IUpgradable<Data, DataWithPrice>
    where Data : UpgradeDataWithVisual
    where DataWithPrice : LevelData<Data> {
    [SerializeField] Data _initialValue;
    [SerializeField] DataWithPrice[] _levels;

    public abstract string preferencesKey { get; }
    public virtual Option<MiningTools.MiningTool> miningTool => Option<MiningTools.MiningTool>.None;
    public Data initialValue => _initialValue;
    public IList<DataWithPrice> levels => _levels;
  }

  public static class Upgradable {
    /// <summary>
    /// The same upgradable seen with a more general kind of data, so that different upgradables can be listed
    /// together (the shop shows tools and consumables alike). It keeps the same saved level.
    /// </summary>
    /// <param name="typeHint">only gives the type <typeparamref name="Target"/></param>
    public static IUpgradable<Target, LevelData<Target>> toGeneric<Data, DataWithPrice, Target>(
      this IUpgradable<Data, DataWithPrice> upgradable, Target typeHint = null
    ) where Data : Target where DataWithPrice : LevelData<Data> where Target : UpgradeDataWithVisual =>
      new Generic<Target>(
        upgradable.preferencesKey, upgradable.miningTool, upgradable.initialValue,
        upgradable.levels.Select(level => new LevelData<Target>(level.data, level.price)).ToArray()
      );

    class Generic<Data> : IUpgradable<Data, LevelData<Data>> where Data : UpgradeDataWithVisual {
      public string preferencesKey { get; }
      public Option<MiningTools.MiningTool> miningTool { get; }
      public Data initialValue { get; }
      public IList<LevelData<Data>> levels { get; }

      public Generic(
        string preferencesKey, Option<MiningTools.MiningTool> miningTool, Data initialValue,
        IList<LevelData<Data>> levels
      ) {
        this.preferencesKey = preferencesKey;
        this.miningTool = miningTool;
        this.initialValue = initialValue;
        this.levels = levels;
      }
    }
  }
}

/*
 * Models upgradable items whose level index is stored in player preferences, exposing the current
 * level as a reactive value derived from that index.
 */
using System;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public static class MinecraftUpgradesUtils {
    public static bool isUnlocked(this IUpgradable upgradable) =>
      upgradable.miningTool.fold(true, MiningTools.has);
  }
  
  public static class UpgradeModel {
    public static UpgradeModel<Data, DataWithPrice> a<Data, DataWithPrice>(IUpgradable<Data, DataWithPrice> upgradable)
      where Data : UpgradeDataWithVisual
      where DataWithPrice : LevelData<Data> =>
      UpgradeModel<Data, DataWithPrice>.a(upgradable);
  }
  
  public class UpgradeModel<Data, DataWithPrice>
    where Data: UpgradeDataWithVisual
    where DataWithPrice: LevelData<Data> {
    public readonly IUpgradable<Data, DataWithPrice> upgradable;
    public readonly IRxVal<UpgradableLevel<Data>> currentLevel;
    readonly PrefVal<ushort> pref;

    public static UpgradeModel<Data, DataWithPrice> a(IUpgradable<Data, DataWithPrice> upgradable) =>
      new UpgradeModel<Data, DataWithPrice>(upgradable, PrefVal.player.custom(
        $"upgradable-{upgradable.preferencesKey}", (ushort) 0, SerializedRW.uShort
      ));

    UpgradeModel(IUpgradable<Data, DataWithPrice> upgradable, PrefVal<ushort> pref) {
      this.upgradable = upgradable;
      this.pref = pref;
      
      // Index 0 means not upgraded: the data is the initial value and the price is that of
      // levels[0]. With 3 levels, index 2 gives levels[1].data and levels[2].price, while index 3
      // gives levels[2].data and no price.
      currentLevel = this.pref.map(upgradeLevelIndex => {
        var nextLevelPrice = 
          upgradable.levels.get(upgradeLevelIndex).map(dwp => dwp.price);
        var data = upgradeLevelIndex == 0
          ? upgradable.initialValue
          : upgradable.levels[Math.Min(upgradable.levels.Count - 1, upgradeLevelIndex - 1)].data;
        return new UpgradableLevel<Data>(upgradeLevelIndex, data, nextLevelPrice);
      });
    }

    public UpgradeModel<Data_, DataWithPrice_> toGeneric<Data_, DataWithPrice_>(
      IUpgradable<Data_, DataWithPrice_> upgradable
    ) where Data_: UpgradeDataWithVisual where DataWithPrice_ : LevelData<Data_> =>
      new UpgradeModel<Data_, DataWithPrice_>(upgradable, pref);

    public void upgrade() {
      // Allows the index to reach levels.Count, the fully upgraded state; any call beyond that
      // only logs.
      if (currentLevel.value.levelIndex < upgradable.levels.Count) {
        pref.value += 1;
      }
      else {
        Log.d.error($"Trying to upgrade to level number {currentLevel.value.levelIndex + 1}" +
                    $"but only {upgradable.levels.Count} upgrades are available. Ignoring");
      }
    }
  }
}

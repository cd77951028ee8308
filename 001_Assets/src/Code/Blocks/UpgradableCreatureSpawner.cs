using System;
using System.Collections.Immutable;
using com.beltelor.TLPLib.Collection;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/CreatureSpawner")]
  public class UpgradableCreatureSpawner : Upgradable<CreatureSpawnerUpgradeData, CreatureSpawnerUpgradeDataWithPrice> {
    public override string preferencesKey => "creature-spawner";

    /// <summary>The creatures the spawner picks from at the given level (0: before any level is bought).</summary>
    public NonEmpty<ImmutableArray<Creature>> creatureSpawnRoster(ushort levelIndex) {
      var data = levelIndex == 0 ? initialValue : levels[Math.Min(levels.Count - 1, levelIndex - 1)].data;
      return data.creatures.ToImmutableArray().toNonEmpty().get;
    }
  }
}

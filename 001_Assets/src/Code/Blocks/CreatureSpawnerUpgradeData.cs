using System;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>The creature spawner at one level: the creatures it can spawn.</summary>
  [Serializable]
  public class CreatureSpawnerUpgradeData : ConsumableUpgradeDataWithVisual {
    [SerializeField] Creature[] _creatures = new Creature[0];

    /// <summary>The creatures the spawner picks from.</summary>
    public Creature[] creatures => _creatures;
  }
}

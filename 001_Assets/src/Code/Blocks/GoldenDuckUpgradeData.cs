using System;
using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>The golden duck at one level: the eggs it lays.</summary>
  [Serializable]
  public class GoldenDuckUpgradeData : ConsumableUpgradeDataWithVisual {
    [SerializeField] uint _eggsToSpawn = 3;
    [SerializeField] Duration _spawnRate = new Duration(1000);

    /// <summary>How many eggs the duck lays.</summary>
    public uint eggsToSpawn => _eggsToSpawn;
    /// <summary>The time between two eggs.</summary>
    public Duration spawnRate => _spawnRate;
  }
}

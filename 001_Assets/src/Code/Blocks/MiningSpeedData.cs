using System;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>A mining tool at one level: how long it takes to mine a block with it.</summary>
  [Serializable]
  public class MiningSpeedData : UpgradeDataWithVisual {
    [SerializeField] float _miningSpeedMultiplier = 1;

    /// <summary>The time a block takes to mine is multiplied by this.</summary>
    public float miningSpeedMultiplier => _miningSpeedMultiplier;
  }
}

using System;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>The backpack at one level: how many blocks of each type the inventory holds.</summary>
  [Serializable]
  public class BackpackUpgradeData : UpgradeDataWithVisual {
    [SerializeField] float _inventorySizeMultiplier = 1;

    /// <summary>A block type's inventory size is multiplied by this.</summary>
    public float inventorySizeMultiplier => _inventorySizeMultiplier;
  }
}

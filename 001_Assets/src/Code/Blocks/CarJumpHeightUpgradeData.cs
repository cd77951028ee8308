using System;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>The car's jump at one level.</summary>
  [Serializable]
  public class CarJumpHeightUpgradeData : UpgradeDataWithVisual {
    [SerializeField] float _carJumpForce = 0;

    /// <summary>The force the car jumps with.</summary>
    public float carJumpForce => _carJumpForce;
  }
}

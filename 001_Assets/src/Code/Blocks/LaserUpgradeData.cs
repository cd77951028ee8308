using System;
using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>The laser at one level.</summary>
  [Serializable]
  public class LaserUpgradeData : ConsumableUpgradeDataWithVisual {
    [SerializeField] Duration _lifetimeDuration = new Duration(5000);

    /// <summary>How long the laser mode lasts.</summary>
    public Duration lifetimeDuration => _lifetimeDuration;
  }
}

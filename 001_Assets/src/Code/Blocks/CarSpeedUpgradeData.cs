using System;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>The car's engine at one level.</summary>
  [Serializable]
  public class CarSpeedUpgradeData : UpgradeDataWithVisual {
    [SerializeField] float _carSpeed = 100;

    /// <summary>The force that drives the car forward.</summary>
    public float carSpeed => _carSpeed;
  }
}

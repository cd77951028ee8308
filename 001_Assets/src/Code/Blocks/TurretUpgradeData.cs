using System;
using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>The turret at one level.</summary>
  [Serializable]
  public class TurretUpgradeData : ConsumableUpgradeDataWithVisual {
    [SerializeField] float _range = 10;
    [SerializeField] Duration _duration = new Duration(10000);
    [SerializeField] float _fireRate = 1;

    /// <summary>How far the turret sees creatures.</summary>
    public float range => _range;
    /// <summary>How long the turret stays.</summary>
    public Duration duration => _duration;
    /// <summary>Shots a second.</summary>
    public float fireRate => _fireRate;
  }
}

using System;
using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>A rocket or a drill at one level: how far it digs through blocks.</summary>
  [Serializable]
  public class RocketUpgradeData : ConsumableUpgradeDataWithVisual {
    [SerializeField] uint _amountOfBlocksToDestroyInItsWay = 3;
    [SerializeField] Duration _timeToWaitBeforeEachBlock = new Duration(2500);

    /// <summary>How many blocks it destroys before it stops.</summary>
    public uint amountOfBlocksToDestroyInItsWay => _amountOfBlocksToDestroyInItsWay;
    /// <summary>The time it spends on each block.</summary>
    public Duration timeToWaitBeforeEachBlock => _timeToWaitBeforeEachBlock;
  }
}

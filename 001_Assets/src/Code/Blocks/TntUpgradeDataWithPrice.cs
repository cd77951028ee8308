/*
 * One TNT upgrade level paired with its price in coins.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class TntUpgradeDataWithPrice : LevelData<TntUpgradeData> {
    public TntUpgradeDataWithPrice(TntUpgradeData data, int price) : base(data, price) { }
  }
}

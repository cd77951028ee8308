/*
 * One rocket or drill level to buy: blocks destroyed, wait, price.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class RocketUpgradeDataWithPrice : LevelData<RocketUpgradeData> {
    public RocketUpgradeDataWithPrice(RocketUpgradeData data, int price) : base(data, price) { }
  }
}

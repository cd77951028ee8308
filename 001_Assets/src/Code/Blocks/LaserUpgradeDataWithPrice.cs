/*
 * One laser level to buy: its mode duration and coin price.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class LaserUpgradeDataWithPrice : LevelData<LaserUpgradeData> {
    public LaserUpgradeDataWithPrice(LaserUpgradeData data, int price) : base(data, price) { }
  }
}

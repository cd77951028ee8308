/*
 * One backpack level to buy: its inventory multiplier and its coin price.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class BackpackUpgradeDataWithPrice : LevelData<BackpackUpgradeData> {
    public BackpackUpgradeDataWithPrice(BackpackUpgradeData data, int price) : base(data, price) { }
  }
}

/*
 * One golden duck level to buy: eggs, interval between them, price.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class GoldenDuckUpgradeDataWithPrice : LevelData<GoldenDuckUpgradeData> {
    public GoldenDuckUpgradeDataWithPrice(GoldenDuckUpgradeData data, int price) : base(data, price) { }
  }
}

/*
 * One sponge upgrade level paired with its price in coins.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class SpongeUpgradeDataWithPrice : LevelData<SpongeUpgradeData> {
    public SpongeUpgradeDataWithPrice(SpongeUpgradeData data, int price) : base(data, price) { }
  }
}

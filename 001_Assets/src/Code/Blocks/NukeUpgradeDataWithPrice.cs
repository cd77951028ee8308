/*
 * One nuke upgrade level paired with its price in coins.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class NukeUpgradeDataWithPrice : LevelData<NukeUpgradeData> {
    public NukeUpgradeDataWithPrice(NukeUpgradeData data, int price) : base(data, price) { }
  }
}

/*
 * One spawner level to buy: its creature list and its coin price.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class CreatureSpawnerUpgradeDataWithPrice : LevelData<CreatureSpawnerUpgradeData> {
    public CreatureSpawnerUpgradeDataWithPrice(CreatureSpawnerUpgradeData data, int price) : base(data, price) { }
  }
}

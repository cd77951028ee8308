/*
 * One item bomb upgrade level paired with its price in coins.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class ItemBombUpgradeDataWithPrice : LevelData<ItemBombUpgradeData> {
    public ItemBombUpgradeDataWithPrice(ItemBombUpgradeData data, int price) : base(data, price) { }
  }
}

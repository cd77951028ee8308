/*
 * One mining tool level to buy: mining time multiplier and price.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class MiningSpeedDataWithPrice : LevelData<MiningSpeedData> {
    public MiningSpeedDataWithPrice(MiningSpeedData data, int price) : base(data, price) { }
  }
}

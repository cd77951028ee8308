/*
 * One car jump level to buy: jump force and coin price.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class CarJumpHeightUpgradeDataWithPrice : LevelData<CarJumpHeightUpgradeData> {
    public CarJumpHeightUpgradeDataWithPrice(CarJumpHeightUpgradeData data, int price) : base(data, price) { }
  }
}

/*
 * One engine level to buy: the car's driving force and coin price.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class CarSpeedUpgradeDataWithPrice : LevelData<CarSpeedUpgradeData> {
    public CarSpeedUpgradeDataWithPrice(CarSpeedUpgradeData data, int price) : base(data, price) { }
  }
}

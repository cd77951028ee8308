/*
 * One turret level to buy: range, duration, fire rate and coin price.
 */
using System;

namespace Code.Blocks {
  [Serializable]
  public class TurretUpgradeDataWithPrice : LevelData<TurretUpgradeData> {
    public TurretUpgradeDataWithPrice(TurretUpgradeData data, int price) : base(data, price) { }
  }
}

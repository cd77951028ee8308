/*
 * Car speed upgrade asset, made from the Upgradables create menu, with preferences key
 * "car-speed".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/CarSpeed")]
  public class UpgradableCarSpeed : Upgradable<CarSpeedUpgradeData, CarSpeedUpgradeDataWithPrice> {
    public override string preferencesKey => "car-speed";
  }
}

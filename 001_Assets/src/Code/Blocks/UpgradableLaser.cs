/*
 * Laser upgrade asset, made from the Upgradables create menu, with preferences key "laser".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Laser")]
  public class UpgradableLaser : Upgradable<LaserUpgradeData, LaserUpgradeDataWithPrice> {
    public override string preferencesKey => "laser";
  }
}

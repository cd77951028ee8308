/*
 * Turret upgrade asset, made from the Upgradables create menu, with preferences key "turret".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Turret")]
  public class UpgradableTurret : Upgradable<TurretUpgradeData, TurretUpgradeDataWithPrice> {
    public override string preferencesKey => "turret";
  }
}

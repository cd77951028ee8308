/*
 * Drill upgrade asset, made from the Upgradables create menu, with preferences key "drill".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Drill")]
  public class UpgradableDrill : Upgradable<RocketUpgradeData, RocketUpgradeDataWithPrice> {
    public override string preferencesKey => "drill";
  }
}

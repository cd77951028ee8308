/*
 * Rocket upgrade asset, made from the Upgradables create menu, with preferences key "rocket".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Rocket")]
  public class UpgradableRocket : Upgradable<RocketUpgradeData, RocketUpgradeDataWithPrice> {
    public override string preferencesKey => "rocket";
  }
}

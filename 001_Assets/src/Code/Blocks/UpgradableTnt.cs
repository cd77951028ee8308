/*
 * TNT upgrade asset from the Upgradables create menu, preferences key "tnt".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Tnt")]
  public class UpgradableTnt : Upgradable<TntUpgradeData, TntUpgradeDataWithPrice> {
    public override string preferencesKey => "tnt";
  }
}

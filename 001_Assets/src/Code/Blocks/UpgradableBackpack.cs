/*
 * Backpack upgrade asset, made from the Upgradables create menu, with preferences key "backpack".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Backpack")]
  public class UpgradableBackpack : Upgradable<BackpackUpgradeData, BackpackUpgradeDataWithPrice> {
    public override string preferencesKey => "backpack";
  }
}

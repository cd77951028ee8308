/*
 * Lava bomb upgrade asset, made from the Upgradables create menu, with preferences key
 * "lava-bomb".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/LavaBomb")]
  public class UpgradableLavaBomb : Upgradable<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice> {
    public override string preferencesKey => "lava-bomb";
  }
}

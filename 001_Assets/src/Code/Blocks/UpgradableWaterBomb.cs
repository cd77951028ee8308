/*
 * Water bomb upgrade asset, made from the Upgradables create menu, with preferences key
 * "water-bomb".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/WaterBomb")]
  public class UpgradableWaterBomb : Upgradable<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice> {
    public override string preferencesKey => "water-bomb";
  }
}

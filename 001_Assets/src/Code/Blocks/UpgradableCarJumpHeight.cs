/*
 * Car jump height upgrade asset, made from the Upgradables create menu, with preferences key
 * "car-jump-height".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/CarJumpHeight")]
  public class UpgradableCarJumpHeight : Upgradable<CarJumpHeightUpgradeData, CarJumpHeightUpgradeDataWithPrice> {
    public override string preferencesKey => "car-jump-height";
  }
}

/*
 * Golden duck upgrade asset, made from the Upgradables create menu, with preferences key
 * "golden-duck".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/GoldenDuck")]
  public class UpgradableGoldenDuck : Upgradable<GoldenDuckUpgradeData, GoldenDuckUpgradeDataWithPrice> {
    public override string preferencesKey => "golden-duck";
  }
}

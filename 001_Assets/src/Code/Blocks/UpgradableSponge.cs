/*
 * Sponge upgrade asset, made from the Upgradables create menu, with preferences key "sponge".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Sponge")]
  public class UpgradableSponge : Upgradable<SpongeUpgradeData, SpongeUpgradeDataWithPrice> {
    public override string preferencesKey => "sponge";
  }
}

/*
 * Nuke upgrade asset from the Upgradables create menu, preferences key "nuke".
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Nuke")]
  public class UpgradableNuke : Upgradable<NukeUpgradeData, NukeUpgradeDataWithPrice> {
    public override string preferencesKey => "nuke";
  }
}

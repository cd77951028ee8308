/*
 * Shovel upgrade asset: levels of mining speed data under preferences key "shovel", tied to the
 * Shovel mining tool instead of no tool.
 */
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Shovel")]
  public class UpgradableShovel : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {
    public override string preferencesKey => "shovel";
    public override Option<MiningTools.MiningTool> miningTool => MiningTools.MiningTool.Shovel.some();
  }
}

/*
 * Pickaxe upgrade asset: levels of mining speed data under preferences key "pickaxe", tied to the
 * Pickaxe mining tool instead of no tool.
 */
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Pickaxe")]
  public class UpgradablePickaxe : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {
    public override string preferencesKey => "pickaxe";
    public override Option<MiningTools.MiningTool> miningTool => MiningTools.MiningTool.Pickaxe.some();
  }
}

/*
 * Lava bucket upgrade asset: levels of mining speed data under preferences key "lava-bucket", tied
 * to the LavaBucket mining tool instead of no tool.
 */
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/LavaBucket")]
  public class UpgradableLavaBucket : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {
    public override string preferencesKey => "lava-bucket";
    public override Option<MiningTools.MiningTool> miningTool => MiningTools.MiningTool.LavaBucket.some();
  }
}

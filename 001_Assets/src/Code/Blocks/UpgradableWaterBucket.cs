/*
 * Water bucket upgrade asset: levels of mining speed data under preferences key "water-bucket",
 * tied to the WaterBucket mining tool instead of no tool.
 */
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/WaterBucket")]
  public class UpgradableWaterBucket : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {
    public override string preferencesKey => "water-bucket";
    public override Option<MiningTools.MiningTool> miningTool => MiningTools.MiningTool.WaterBucket.some();
  }
}

/*
 * The axe as an upgrade asset: its mining speed levels sit under the preferences key "axe" and
 * belong to the axe mining tool.
 */
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradables/Axe")]
  public class UpgradableAxe : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {
    public override string preferencesKey => "axe";
    public override Option<MiningTools.MiningTool> miningTool => MiningTools.MiningTool.Axe.some();
  }
}

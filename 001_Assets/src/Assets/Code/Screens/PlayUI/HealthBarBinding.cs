/*
 * Shows health on a block bar: current hit points set its active blocks, maximum hit points set
 * its total, and setActive toggles its object.
 */
using Assets.modules.legacy_block_bar;
using Code.Screens.PlayUI;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class HealthBarBinding : HealthBinding {
    public override void setActive(bool active) => bar.gameObject.SetActive(active);
    protected override void onHealthUpdate(uint hp) { bar.activeActions = hp; }
    protected override void onMaxHealthUpdate(uint hp) { bar.maxActions = hp; }

    [SerializeField, NotNull] BlockBar bar;
  }
}

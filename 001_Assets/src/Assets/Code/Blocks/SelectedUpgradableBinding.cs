/*
 * Keeps the shop's selected-item view in step with the reactive selection. One subscription sets
 * the sprite and border from the selected model's current level, and another tints the image by
 * whether its mining tool is owned. Both last until the given tracker is disposed.
 */
using Code.Blocks;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Blocks {
  /// <summary>The shop's large view of the tool or consumable selected: its picture at the level reached.</summary>
  public class SelectedUpgradableBinding : MonoBehaviour {
    [SerializeField, NotNull] Image _itemImage;
    [SerializeField, NotNull] SuperOutline _border;

    public class Init {
      public Init(
        SelectedUpgradableBinding backing,
        IRxVal<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>> selected,
        MinecraftColorsSO minecraftColors, IDisposableTracker tracker
      ) {
        backing._itemImage.preserveAspect = true;
        // flatMap follows only the currently selected model's level, so level changes of an item
        // that is no longer selected do not repaint.
        selected.flatMap(model => model.currentLevel).subscribe(tracker, level => {
          backing._itemImage.sprite = level.data.visual;
          backing._border.effectColor = minecraftColors.upgradeColor(level.levelIndex);
        });
        // An item with no mining tool always counts as unlocked. An item with one is unlocked
        // while the owned-tools set contains that tool.
        selected
          .flatMap(model => model.upgradable.miningTool.fold(
            () => RxVal.cached(true), tool => MiningTools.set.map(owned => owned.Contains(tool))
          ))
          .subscribe(tracker, isUnlocked =>
            backing._itemImage.color = isUnlocked ? minecraftColors.toolUnlocked : minecraftColors.toolLocked
          );
      }
    }
  }
}

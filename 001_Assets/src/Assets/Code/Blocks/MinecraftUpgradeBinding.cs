/*
 * Binds one upgrade slot's UI to reactive state. The item sprite follows the current upgrade
 * level, the border color follows both level and selection, and selection enlarges the slot. The
 * MonoBehaviour only holds serialized references, while the nested Init wires everything in its
 * constructor and registers each subscription with the given tracker.
 */
using System.Collections.Immutable;
using Code.Blocks;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.TLPLib.Components.sorting_layer;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Blocks {
  public class MinecraftUpgradeBinding : MonoBehaviour {
    [SerializeField, NotNull] Image _itemImage;
    [SerializeField, NotNull] SuperOutline roundBorder;
    [SerializeField, NotNull] SuperOutline squareBorder;
    [SerializeField, NotNull] UIClickForwarder _clickForwarder;
    [SerializeField, NotNull] UIDownScale uiDownScale;
    [SerializeField, NotNull] CanvasSortingLayer canvasSortingLayer;

    public class Init {
      readonly MinecraftUpgradeBinding backing;

      public Init(
        MinecraftUpgradeBinding backing, IRxVal<UpgradableLevel<UpgradeDataWithVisual>> upgradableLevelRef,
        bool purchasable, IRxVal<bool> isSelected, MinecraftColorsSO minecraftColors, IUpgradable upgradable,
        IDisposableTracker tracker, IRxVal<SortingLayerReference> sortingLayer
      ) {
        // Must be set first: the selection callback reads transform, which goes through this
        // field.
        this.backing = backing;
        sortingLayer.subscribe(tracker, backing.canvasSortingLayer.setSortingLayerOverride);
        isSelected.subscribe(tracker, selected => {
          backing.uiDownScale.enabled = !selected;
          // Sets an absolute value (1.1 when selected, 1 otherwise) for two scale components, so
          // repeated toggles never compound.
          var scale = selected ? 1.1f : 1f;
          transform.localScale = transform.localScale.with3(scale.some(), scale.some());
        });

        backing._itemImage.preserveAspect = true;
        // Exactly one border is active: square when purchasable, round otherwise.
        backing.roundBorder.gameObject.SetActive(!purchasable);
        backing.squareBorder.gameObject.SetActive(purchasable);

        upgradableLevelRef.subscribe(tracker, upgradeLevel => backing._itemImage.sprite = upgradeLevel.data.visual);
        // With no mining tool, the image keeps its current tint; otherwise its color tracks
        // whether the reactive set contains that tool.
        foreach (var miningTool in upgradable.miningTool) {
          MiningTools.set
            .map(set => set.Contains(miningTool))
            .subscribe(tracker, isUnlocked => {
              backing._itemImage.color = isUnlocked ? minecraftColors.toolUnlocked : minecraftColors.toolLocked; });
        }

        var selectionColor = minecraftColors.selectedUpgrade;
        // Selection overrides the per-level color, and both borders receive it whichever one is
        // visible.
        upgradableLevelRef.zip(isSelected, (upgradeLevel, selected) =>
          selected ? selectionColor : minecraftColors.upgradeColor(upgradeLevel.levelIndex)
        ).subscribe(tracker, color => {
          backing.roundBorder.effectColor = color;
          backing.squareBorder.effectColor = color;
        });
      }

      public IObservable<Unit> onClick => backing._clickForwarder.onClick;
      public Transform transform => backing.transform;
    }
  }
}

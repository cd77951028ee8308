/*
 * After a configurable delay from placement, gathers every `Block` whose collider overlaps this
 * block's circle. It offers each block's type to the supplied inventory callback, destroys each
 * block, and then fires `onBlocksCollected`. The delayed action is tracked by this game object's
 * dispose tracker.
 */
using System;
using UnityEngine;
using Code.Blocks.MinecraftUpgradables;
using com.beltelor.TLPLib.Concurrent;
using JetBrains.Annotations;
using CreateDerived = AdvancedInspector.CreateDerivedAttribute;
using TabAttribute = AdvancedInspector.TabAttribute;
using HelpDrawer = AdvancedInspector.HelpAttribute;
using HelpType = AdvancedInspector.HelpType;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Components.dispose;

namespace Code.Blocks.ConsumableItems { 
  public class BlockCollector : Block {
    [SerializeField, HelpDrawer(HelpType.Info, "After delay blocks will be collected")]
    float delay = 1f;
   
    [SerializeField, CreateDerived, TabAttribute(Tab.Events)] CodeEvent[] onBlocksCollected = CodeEvent.empty;
    [SerializeField] LayerMask layerMask;
    [SerializeField, NotNull] CircleCollider2D _circleCollider2D;

    public override void invokeOnPlaced(
      BlockGridManager gridManager, MinecraftUpgradeModels models, Fn<BlockType, bool> tryToPutInInventory
    ) {
      base.invokeOnPlaced(gridManager, models, tryToPutInInventory);
      // Registering the delayed callback with the object's tracker ties its lifetime to this game
      // object.
      var disposeTracker = gameObject.asDisposableTracker();
      disposeTracker.track(ASync.WithDelay(delay, () => {
        var blocks = Physics2D.OverlapCircleAll(
          _circleCollider2D.transform.position, _circleCollider2D.radius * Mathf.Max(transform.localScale.x, transform.localScale.y), layerMask
        ).collect(collider => collider.gameObject.GetComponentSafe<Code.Blocks.Block>());
        foreach (var block in blocks) {
          // The callback's boolean result is ignored, and the block is destroyed in either case.
          tryToPutInInventory(block.blockType);
          Destroy(block.gameObject);
        }

        onBlocksCollected.invoke();
      }));
    }
  }
}

/*
 * Unity component for one block on a grid. It tracks its own active instances and fires
 * inspector-set CodeEvent arrays when placed, when mined and when the cell above it is free. It
 * runs interactions with neighbouring block types on chosen sides, and it moves or swaps itself
 * within a BlockGridManager while tweening its sprites parent. Grid cells are found from the
 * block's transform position, while only spritesParent is animated. Placement and inventory-full
 * effects copy their scale onto the sprites parent each frame and reset it to one when they end.
 */
using System;
using Assets.modules.code_events.Events;
using Code.Blocks.MinecraftUpgradables;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using AdvancedInspector;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using UnityEngine;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Tween.fun_tween;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine.Serialization;

namespace Code.Blocks {
  [SelectionBase]
  public class Block : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    protected enum Tab {
      Block,
      References,
      Events,
      Effects,
      Interactions
    }

    #region Events

    [HideInInspector] 
    public static readonly ActiveInstanceTracker<Block> instances = new ActiveInstanceTracker<Block>();
    
    public void OnEnable() => instances.onEnable(this);

    /// <summary>
    /// Nothing is scheduled unless noBlockOnTopEvt.isSet(). The check runs one frame later. `!this`
    /// uses Unity's destroyed-object comparison, so a block destroyed in between skips the check.
    /// </summary>
    public void blockAddedToManager(BlockGridManager gridManager) {
      if (noBlockOnTopEvt.isSet()) {
        ASync.NextFrame(() => {
          if (!this) return;
          if (isBlockOnTopFree(gridManager)) noBlockOnTopEvt.invoke();
        });
      }
    }

    /// <summary>
    /// Stopping the tween here keeps it from running on a disabled block's sprites.
    /// </summary>
    public virtual void OnDisable() {
      stopAnimations();
      instances.onDisable(this);
    }

    void stopAnimations() {
      foreach (var anim in _animation) anim.stop();
    }

    /// <summary>
    /// The cell above is y + 1, so a block at grid (3,4) checks (3,5).
    /// </summary>
    bool isBlockOnTopFree(BlockGridManager grid) {
      var pos = grid.worldToGridPos(transform.position);
      var newPos = new Point2D(pos.x, pos.y + 1);
      return !grid.isPositionTaken(newPos);
    }

    #endregion

    #region Editor properties

    [SerializeField, NotNull, Tab(Tab.Block)]
    BlockType _blockType;

    [SerializeField, NotNull, Tab(Tab.References), FormerlySerializedAs("spritesParent")]
    Transform _spritesParent;

    [SerializeField, Tab(Tab.References), NotNull, NonEmpty, FormerlySerializedAs("spriteRenderers")]
    SpriteRenderer[] _spriteRenderers;

    #endregion

    #region Events
    
    [SerializeField, Tab(Tab.Events), CreateDerived] CodeEvent[] onBlockPlacedEvt = CodeEvent.empty;
    [SerializeField, Tab(Tab.Events), CreateDerived] CodeEvent[] noBlockOnTopEvt = CodeEvent.empty;
    [SerializeField, Tab(Tab.Events), CreateDerived, FormerlySerializedAs("onBlockMinedEvent")] 
    CodeEvent[] _onBlockMinedEvent = CodeEvent.empty;
    [SerializeField, Tab(Tab.Events), CreateDerived] 
    CodeEvent[] _onBlockMinedWhenInventoryFull = CodeEvent.empty;
    [SerializeField, Tab(Tab.Events), CreateDerived] 
    CodeEvent[] _onBlockMinedWhenAddedToInventory = CodeEvent.empty;
    
    public CodeEvent[] onBlockMinedEvent => _onBlockMinedEvent;
    public CodeEvent[] onBlockMinedWhenInventoryFull => _onBlockMinedWhenInventoryFull;
    public CodeEvent[] onBlockMinedWhenAddedToInventory => _onBlockMinedWhenAddedToInventory;
    #endregion

    #region Effects

    [SerializeField, Tab(Tab.Effects)]
    UnityOptionBlockEffect onPlacedEffect;
    /// <summary>
    /// Cleared when an inventory-full effect spawns and set again after that effect's duration, so
    /// only one such effect plays at a time per block.
    /// </summary>
    bool _canInvokeInventoryEffect = true;

    #endregion

    #region Interactions

    /// <summary>
    /// Flags, so one Interaction can cover several sides; 1, 2, 4 and 8 occupy separate bits.
    /// </summary>
    [Serializable, Flags] public enum InteractionSide : byte {
      Top = 1 << 0,
      Right = 1 << 1,
      Bottom = 1 << 2,
      Left = 1 << 3
    }

    [Serializable]
    class Interaction {
      [SerializeField, Inspect, Enum(true), FormerlySerializedAs("interactionSide")] 
      InteractionSide _interactionSide = InteractionSide.Top | InteractionSide.Right | 
                                         InteractionSide.Bottom | InteractionSide.Left;
      [SerializeField, FormerlySerializedAs("type")] 
      BlockType[] types;
      [SerializeField, NotNull, CreateDerived, FormerlySerializedAs("evt")] 
      CodeEvent[] _evt = CodeEvent.empty;
      [SerializeField, FormerlySerializedAs("effect")] 
      UnityOptionBlockEffect _effect;

      public InteractionSide interactionSide => _interactionSide;
      
      /// <summary>
      /// Lets interact run at most once per frame, even when interactWith is called for several
      /// neighbours in the same frame.
      /// </summary>
      int lastInteractionFrame = default;
      public bool canInteract => lastInteractionFrame != Time.frameCount;

      public void interact(Vector3 blockPosition) {
        lastInteractionFrame = Time.frameCount;
        _evt.invoke();

        foreach (var effect in _effect.value) Instantiate(effect, blockPosition, Quaternion.identity);
      }

      public bool isItTypeOf(BlockType type) {
        foreach (var interactionType in types) {
          if (interactionType == type) return true;
        }
        return false;
      }
    }

    [SerializeField, Tab(Tab.Interactions)] Interaction[] interactions = default;

    #endregion

    #region Properties

    public BlockType blockType => _blockType;
    public Transform spritesParent => _spritesParent;
    [NonSerialized] public float damage = default;
    public virtual bool isMovingBlock => false;

    Option<TweenManager> _animation = Option<TweenManager>.None;

    #endregion

    #region Position

    /// <summary>
    /// The sorting order is x + y, so (2,3) and (4,1) both get 5. Within one sorting layer, a
    /// higher sum draws in front.
    /// </summary>
    public void setOrderInLayer(Point2D position) {
      var orderInLayer = position.x + position.y;
      foreach (var spriteRenderer in _spriteRenderers) spriteRenderer.sortingOrder = orderInLayer;
    }

    #endregion

    #region Interactions

    /// <summary>
    /// Every interaction that matches fires, not only the first. The queried side must be fully
    /// inside the interaction's side mask.
    /// </summary>
    public void interactWith(BlockType other, InteractionSide side) {
      foreach (var interaction in interactions) {
        if (interaction.interactionSide.contains(side) && interaction.isItTypeOf(other) && interaction.canInteract) {
          interaction.interact(transform.position);
        }
      }
    }

    #endregion

    #region On Placed Event, Effect

    /// <summary>
    /// This overload ignores tryToPutInInventory and forwards to the protected overload, so a
    /// subclass can override either one.
    /// </summary>
    public virtual void invokeOnPlaced(
      BlockGridManager gridManager,
      MinecraftUpgradeModels models, Fn<BlockType, bool> tryToPutInInventory
    ) {
      invokeOnPlaced(gridManager, models);
    }

    protected virtual void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradeModels models) {
      onBlockPlacedEvt.invoke();

      var position = transform.position;
      // The effect is parented to the block's transform, so it moves and is destroyed along with
      // the block.
      foreach (var effect in onPlacedEffect.value) {
        initBlockEffect(
          Instantiate(effect, position, Quaternion.identity, transform), spritesParent
        );
      }
    }

    /// <summary>
    /// The coroutine runs on the effect itself, so the per-frame scale copy lasts only as long as
    /// the effect's own behaviour. When the effect ends, onEffectEnd resets the sprites to unit
    /// scale.
    /// </summary>
    static void initBlockEffect(BlockEffect backing, Transform blockParent) {
      var t = backing.transform;
      backing.StartCoroutine(ASync.everyFrameEnumerator(() => blockParent.localScale = t.localScale));
      backing.onEffectEnd += () => blockParent.localScale = Vector3.one;
    }

    public void tryToInvokeInventoryIsFullEffect(BlockEffect inventoryIsFullEffect) {
      if (_canInvokeInventoryEffect) {
        _canInvokeInventoryEffect = false;
        // Unlike placement effects, this instance has no parent.
        var effect = Instantiate(inventoryIsFullEffect, transform.position, Quaternion.identity);
        initBlockEffect(effect, spritesParent);
        ASync.WithDelay(effect.duration, () => _canInvokeInventoryEffect = true, this);
      }
    }

    #endregion

    #region Moving

    int lastMoveFrame;

    /// <summary>
    /// Moves into an empty cell, or swaps with the block already there; both paths use a linear
    /// ease.
    /// </summary>
    public void moveOrSwap(Point2D newPos, BlockGridManager grid, float duration) {
      var otherOpt = grid.getBlock(newPos);
      if (otherOpt.isSome) swap(otherOpt.__unsafeGetValue, grid, duration, Eases.linear);
      else moveTo(newPos, grid, duration, Eases.linear);
    }

    public bool movedThisFrame => lastMoveFrame == Time.frameCount;

    /// <summary>
    /// lastMoveFrame is what movedThisFrame compares against.
    /// </summary>
    public void moveTo(Point2D newPos, BlockGridManager grid, float duration, Ease ease) {
      lastMoveFrame = Time.frameCount;
      // update grid
      var oldPosition = grid.worldToGridPos(transform.position);
      grid.removeBlock(oldPosition);
      grid.addBlockToGrid(newPos, this);
      animateVisualPosition(oldPosition, newPos, duration, ease);
    }

    /// <summary>
    /// Any running tween is stopped first, so two tweens never drive spritesParent at once. Grid
    /// points are turned into world positions with BlockGridData.gridToWorldPos.
    /// </summary>
    void animateVisualPosition(Point2D from, Point2D to, float duration, Ease ease) {
      stopAnimations();
      
      // Will stop this animation on disable automatically
      _animation = Tweener.tweenPosition(
        spritesParent.transform, BlockGridData.gridToWorldPos(from), BlockGridData.gridToWorldPos(to),
        ease, duration, false
      ).managed().play(true).some();
    }

    /// <summary>
    /// Both cells are cleared before either block is re-added, so neither add targets a cell still
    /// holding the other block. Each block then tweens from its old cell to the other's.
    /// </summary>
    public void swap(Block other, BlockGridManager grid, float duration, Ease ease) {
      // update grid
      var aGridPos = grid.worldToGridPos(transform.position);
      var bGridPos = grid.worldToGridPos(other.transform.position);
      grid.removeBlock(aGridPos);
      grid.removeBlock(bGridPos);
      grid.addBlockToGrid(bGridPos, this);
      grid.addBlockToGrid(aGridPos, other);
      animateVisualPosition(aGridPos, bGridPos, duration, ease);
      other.animateVisualPosition(bGridPos, aGridPos, duration, ease);
    }

    #endregion
  }

  [Serializable] public class UnityOptionBlockEffect : UnityOption<BlockEffect> {}

  public static class InteractionSideExts {
    /// <summary>
    /// True only when every bit of what is set in where. For example, where = Top|Left (9) and what
    /// = Top (1) gives 9 &amp; 1 = 1, which is true. With what = Top|Right (3), 9 &amp; 3 = 1,
    /// which is not 3, so it is false.
    /// </summary>
    public static bool contains(this Block.InteractionSide where, Block.InteractionSide what) {
      return (where & what) == what;
    }

    /// <summary>
    /// Only single sides have an opposite. A combined or zero value logs an error and is returned
    /// unchanged.
    /// </summary>
    public static Block.InteractionSide inverse(this Block.InteractionSide interaction) {
      switch (interaction) {
        case Block.InteractionSide.Top:
          return Block.InteractionSide.Bottom;
        case Block.InteractionSide.Right:
          return Block.InteractionSide.Left;
        case Block.InteractionSide.Bottom:
          return Block.InteractionSide.Top;
        case Block.InteractionSide.Left:
          return Block.InteractionSide.Right;
        default:
          Log.d.error(new ArgumentOutOfRangeException(nameof(interaction)));
          return interaction;
      }
    }
  }
}

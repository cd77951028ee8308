/*
 * Drives a block-placing tutorial. Places set in the inspector, each with a pointer object, become
 * grid points. The pointer at a place is shown only while the shared master switch is on, the
 * tutorial is in Placing, and no block has yet been added at that point. Each place yields a
 * future that completes when a block is added there, and these are combined into allBlocksPlaced,
 * whose completion moves the state to Completed. Callers construct Init, call startTutorial once,
 * and can ask canPlaceBlock whether a placement is allowed.
 */
using System;
using System.Linq;
using Events = Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  [Serializable]
  public class BlockPlacingTutorial : MonoBehaviour {
    #pragma warning disable 649
    [SerializeField, NotNull, AdvancedInspector.CreateDerived]
    private Events.CodeEvent[] _beforePlacing;
    #pragma warning restore 649
    public Events.CodeEvent[] beforePlacing => _beforePlacing;

    [Serializable]
    private class PlaceWithEvents {
      #pragma warning disable 649
      [SerializeField, NotNull] private Transform _blockPlace;
      [SerializeField, NotNull] private GameObject _pointer;
      #pragma warning restore 649

      public Transform blockPlace => _blockPlace;
      public GameObject pointer => _pointer;
    }

    #pragma warning disable 649
    [SerializeField, NotNull, NonEmpty] private PlaceWithEvents[] _placesWithEvents;
    #pragma warning restore 649

    /// <summary>
    /// A tutorial target converted to grid coordinates, paired with the pointer object that is
    /// toggled for it.
    /// </summary>
    public struct GridPointer : IEquatable<GridPointer> {
      public readonly Point2D point;
      public readonly GameObject pointer;

      public GridPointer(Point2D point, GameObject pointer) {
        this.point = point;
        this.pointer = pointer;
      }

      #region Equality

      public override string ToString() => 
        $"{nameof(GridPointer)}({nameof(point)}: {point}, {nameof(pointer)}: {pointer})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = point.GetHashCode();
          hashCode = (hashCode * 397) ^ (pointer != null ? pointer.GetHashCode() : 0);
          return hashCode;
        }
      }
      public bool Equals(GridPointer other) => 
        point.Equals(other.point) && pointer.Equals(other.pointer);
      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is GridPointer && Equals((GridPointer) obj);
      }
      public static bool operator ==(GridPointer left, GridPointer right) => left.Equals(right);
      public static bool operator !=(GridPointer left, GridPointer right) => !left.Equals(right);

      #endregion
    }

    /// <summary>
    /// The state only moves forward: startTutorial sets Placing from NotStarted, and completion of
    /// allBlocksPlaced sets Completed.
    /// </summary>
    private enum State : byte {
      NotStarted = 0,
      Placing = 1,
      Completed = 2
    }

    /// <summary>
    /// All subscriptions made here are registered on the tracker passed to the constructor, so
    /// disposing that tracker stops pointer updates.
    /// </summary>
    public class Init {
      private readonly BlockGridManager blockGridManager;
      private readonly HeapImmutableArray<BlockTypeAndCount> blockTypesToBePlaced;
      private readonly GridPointer[] gridPointers;
      private readonly IRxRef<State> _state = RxRef.a(State.NotStarted);
      /// <summary>
      /// Completes once every place has received a block.
      /// </summary>
      public Future<Point2D[]> allBlocksPlaced;

      public Init(
        BlockPlacingTutorial backing, BlockGridManager blockGridManager,
        HeapImmutableArray<BlockTypeAndCount> blockTypesToBePlaced,
        IDisposableTracker tracker, IRxVal<bool> tutorialPointerMasterSwitch
      ) {
        this.blockGridManager = blockGridManager;
        this.blockTypesToBePlaced = blockTypesToBePlaced;

        // Positions are converted once, here, so moving a place's transform later does not change
        // its grid point.
        gridPointers = backing._placesWithEvents.Select(place => new GridPointer(
          blockGridManager.worldToGridPos(place.blockPlace.position),
          place.pointer
        )).ToArray();
        
        // Only additions count, so removing a block never reopens a place or shows its pointer
        // again.
        var addedBlocks = blockGridManager.data.blockChanges
          .filter(blockGridChange => blockGridChange.changeType == BlockGridData.BlockGridChangeType.Added)
          .map(blockGridChange => blockGridChange.point);

        allBlocksPlaced = gridPointers
          .Select(gridPointer => {
            gridPointer.pointer.SetActive(false);
            // Additions at any other grid point are ignored for this place.
            var added = addedBlocks.filter(point => point == gridPointer.point);

            // Pointer visible if entered placing state and hasn't been placed yet
            var pointerShouldBeVisible = tutorialPointerMasterSwitch.zip(
              _state.map(_ => _ == State.Placing),
              added.toRxVal(false, point => true),
              (master, placingState, placed) => master && placingState && !placed
            );
            pointerShouldBeVisible.subscribe(tracker, gridPointer.pointer.SetActive);
            return added.toFuture();
          })
          .sequence();
        
        // Reaching Completed turns placingState false, which hides every pointer, and makes
        // canPlaceBlock allow any placement.
        tracker.track(allBlocksPlaced.onCompleteCancellable(_ => _state.value = State.Completed));
      }

      public void startTutorial() {
        // A second call, or a call after completion, only logs an error and leaves the state
        // unchanged.
        if (_state.value != State.NotStarted) {
          Log.d.error($"Starting {nameof(BlockPlacingTutorial)} that's already started");
          return;
        }

        _state.value = State.Placing;
      }

      /// <summary>
      /// Since &amp;&amp; binds tighter than ||, any placement is allowed outside the Placing
      /// state. While placing, the block's type must appear in blockTypesToBePlaced, the position
      /// must be a tutorial point, and that position must be free. The counts in
      /// blockTypesToBePlaced are not checked.
      /// </summary>
      public bool canPlaceBlock(BlockType blockType, Point2D pos) =>
        _state.value != State.Placing ||
        blockTypesToBePlaced.Any(a => a.type == blockType) &&
        gridPointers.Any(a => pos == a.point) &&
        !blockGridManager.isPositionTaken(pos);
    }
  }
}

/*
 * A Unity component that holds the scene references for a block inventory: a slot carousel, swipe
 * input, two page buttons with their visuals, and a slot prefab. The nested Init object builds the
 * inventory's behaviour on top of those references. It keeps a dictionary from block type to
 * SlotData, which pairs a reactive amount with a slot view. addBlocks creates a slot the first
 * time a type is added, and consumeBlock removes and destroys the slot when its last unit is
 * taken. Carousel selection drives currentlySelectedBlockType, and swipes, page clicks and slot
 * clicks are merged into inventoryTouch. simpleBlocksData and purchasablesData take snapshots as
 * BlockInventoryData, which can be serialized through rw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Screens.Bindings;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Swiping;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using Code.Blocks.MinecraftUpgradables;
using System.Collections.Immutable;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Blocks {
    using amount_of_item_ref_t = IRxRef<uint>;

    /// <summary>
    /// Serialized scene references only; all inventory logic lives in the nested Init class, which
    /// is constructed with an instance of this component.
    /// </summary>
    public class BlockInventory : MonoBehaviour {
        [SerializeField, NotNull] BlockInventoryCarousel slotCarousel;
        [SerializeField, NotNull] SwipeMonoBehaviour swipe;
        [SerializeField, NotNull] UIClickForwarder nextCarouselPage;
        [SerializeField, NotNull] UIClickForwarder previousCarouselPage;
        [SerializeField, NotNull] Image nextCarouselPageVisual;
        [SerializeField, NotNull] Image previousCarouselPageVisual;
        [SerializeField, NotNull] UIDownScale nextCarouselPageDownScale;
        [SerializeField, NotNull] UIDownScale previousCarouselPageDownScale;
        [SerializeField, NotNull] BlockInventorySlot slotPrefab;

        /// <summary>
        /// Dispose ends the subscriptions registered on dt. Subscriptions bound to a gameObject end
        /// only when that object is destroyed.
        /// </summary>
        public class Init : IDisposable {
            readonly BlockInventory backing;
            readonly DisposableTracker dt = new DisposableTracker();
            readonly Val<bool> inventoryEnabled;
            readonly Fn<BlockType, IRxVal<uint>> getMaxSizeInInventory;
            readonly Consumables consumables;
            /// <summary>
            /// An entry is added on the first addBlocks for a type and removed when consumeBlock
            /// takes the type's last unit.
            /// </summary>
            readonly Dictionary<BlockType, SlotData> blocksOwned = new Dictionary<BlockType, SlotData>();
            readonly IRxRef<Option<BlockType>> _currentlySelectedBlockType = RxRef.a(Option<BlockType>.None);
            readonly Subject<Unit> anyCarouselItemClicked = new Subject<Unit>();
            public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> inventoryTouch;
            readonly IRxVal<bool> allowCarouselToMove;

            /// <summary>
            /// Keeps only the types for which predicate returns true and snapshots each current
            /// amount. Entry order follows the dictionary's enumeration order.
            /// </summary>
            BlockInventoryData blockInventoryData(Fn<BlockType, bool> predicate) =>
                new BlockInventoryData(
                    blocksOwned.collect(kvp =>
                        predicate(kvp.Key)
                        ? F.some(new BlockInventoryEntry(kvp.Key, kvp.Value.amountOfItem.value))
                        : Option<BlockInventoryEntry>.None
                    ).ToImmutableArray()
                );
            /// <summary>
            /// This predicate and the one in purchasablesData are exact complements, so together
            /// the two snapshots cover every owned type exactly once.
            /// </summary>
            public BlockInventoryData simpleBlocksData() =>
                blockInventoryData(blockType => !consumables.blockTypes.Contains(blockType));
            public BlockInventoryData purchasablesData() =>
                blockInventoryData(blockType => consumables.blockTypes.Contains(blockType));
            public IRxVal<Option<BlockType>> currentlySelectedBlockType => _currentlySelectedBlockType;

            public Init(
                BlockInventory backing, IRxVal<bool> inventoryEnabled,
                Fn<BlockType, IRxVal<uint>> getMaxSizeInInventory, Consumables consumables
            ) {
                this.backing = backing;
                this.inventoryEnabled = inventoryEnabled;
                this.getMaxSizeInInventory = getMaxSizeInInventory;
                this.consumables = consumables;

                // Fires on every swipe, on every page-button click and on every slot click. Page
                // clicks count even while the carousel is frozen, because the allowCarouselToMove
                // filter is applied only in clickOnDirection.
                inventoryTouch =
                    backing.swipe.swipe.map(_ => F.unit)
                    .join(backing.previousCarouselPage.onClick)
                    .join(backing.nextCarouselPage.onClick)
                    .join(anyCarouselItemClicked);

                // Recomputed each time currentElement emits, by reading the element count at that
                // moment. For example, 5 slots gives true and 4 slots gives false.
                allowCarouselToMove = backing.slotCarousel.currentElement.map(a => backing.slotCarousel.elementsCount > 4);
                // Bound to backing.gameObject rather than dt, so Dispose does not stop it. When
                // moving is not allowed, it freezes the carousel and hides both page buttons.
                allowCarouselToMove
                    .subscribe(backing.gameObject, allowToMove => {
                        backing.slotCarousel.freezeCarouselMovement = !allowToMove;
                        backing.previousCarouselPageDownScale.gameObject.SetActive(allowToMove);
                        backing.nextCarouselPageDownScale.gameObject.SetActive(allowToMove);
                    });

                // Drops page clicks while the carousel cannot move, so nextPage and prevPage are
                // never called on a frozen carousel.
                void clickOnDirection(com.beltelor.TLPLib.Reactive.IObservable<Unit> directionClick, Action<BlockInventoryCarousel> onDirectionClick) {
                    directionClick
                        .filter(_ => allowCarouselToMove.value)
                        .subscribe(dt, _ => onDirectionClick(backing.slotCarousel));
                }

                clickOnDirection(backing.nextCarouselPage.onClick, c => c.nextPage());
                clickOnDirection(backing.previousCarouselPage.onClick, c => c.prevPage());

                // Only a Some value updates the selection. A None leaves the previously selected
                // type in place.
                backing.slotCarousel.currentElement.subscribe(dt, slotOpt => {
                    foreach (var slot in slotOpt) {
                        _currentlySelectedBlockType.value = slot.type;
                    }
                });

                // Every swipe is forwarded. Whether the carousel actually moves is governed by
                // freezeCarouselMovement, which is set above.
                backing.swipe.swipe.subscribe(dt, backing.slotCarousel.handleCarouselSwipe);
                inventoryEnabled.subscribe(dt, setInventoryVisuals);
            }

            /// <summary>
            /// Slots get alpha 1 when the inventory is enabled and 0.5 when it is disabled. Page
            /// arrows are also dimmed while the carousel cannot move. This runs again after a slot
            /// is added or removed so every slot matches the current state.
            /// </summary>
            void setInventoryVisuals(bool enabled) {
                foreach (var slotData in blocksOwned)
                    setVisualEnabled(slotData.Value.slotView, changeAlpha(enabled));

                setVisualEnabled(backing.previousCarouselPageVisual, changeAlpha(enabled && allowCarouselToMove.value));
                setVisualEnabled(backing.nextCarouselPageVisual, changeAlpha(enabled && allowCarouselToMove.value));
            }

            /// <summary>
            /// Includes inactive children, so graphics that are currently hidden get the right
            /// alpha once they are shown.
            /// </summary>
            void setVisualEnabled(Component c, float alpha) {
                foreach (var graphic in c.GetComponentsInChildren<Graphic>(includeInactive: true))
                    setVisualEnabled(graphic, alpha);
            }

            float changeAlpha(bool boo) => boo ? 1 : .5f;

            /// <summary>
            /// Only alpha changes. The graphic's RGB colour is kept.
            /// </summary>
            void setVisualEnabled(Graphic g, float alpha) => g.color = g.color.withAlpha(alpha);

            /// <summary>
            /// The new slot starts at amount 0, and the caller adds to it afterwards. The slot is
            /// cloned under the carousel, appended, scrolled to, wired for clicks, border and
            /// amount display, and then registered in blocksOwned.
            /// </summary>
            SlotData createNewSlot(BlockType type) {
                var slot = backing.slotPrefab.clone(parent: backing.slotCarousel.transform);
                slot.setBlockType(type);
                backing.slotCarousel.editElements(elements => elements.Add(slot));
                // The slot was just appended, so it is the last element. For example, with 3
                // existing elements the new count is 4 and the index is 3.
                int index = backing.slotCarousel.elementsCount - 1;
                backing.slotCarousel.setPageAnimated(index);

                // The index is looked up at click time because removing other slots shifts
                // positions. The push makes inventoryTouch fire for slot clicks.
                slot.clickedOn.subscribe(dt, blockTypeOpt => {
                    var slotIndex = backing.slotCarousel.indexOf(slot);
                    backing.slotCarousel.setPageAnimated(slotIndex);
                    anyCarouselItemClicked.push(F.unit);
                });

                // Only the current slot shows its border. The current slot is moved to the last
                // sibling so it draws above its neighbours.
                backing.slotCarousel.currentElement.subscribe(slot.gameObject, current => {
                    slot.border.setEnabled(current.valueOut(out var instance) && slot == instance);

                    foreach (var _instance in current) {
                        _instance.transform.SetAsLastSibling();
                    }
                });

                var amount_of_item_ref = RxRef.a(0u);
                var newSlotData = new SlotData(amount_of_item_ref, slot);
                // When the amount equals the type's max size, the zip yields None and the slot
                // shows the full-inventory text; otherwise it shows the number. For example, with
                // a max of 64, an amount of 63 displays 63 and an amount of 64 displays the full
                // text.
                getMaxSizeInInventory(type)
                    .zip(newSlotData.amountOfItem,
                         (maxSize, _amountOfItem) => (maxSize != _amountOfItem).opt(_amountOfItem))
                    .subscribe(slot.gameObject, _amount => {
                        if (_amount.valueOut(out var amount)) {
                            newSlotData.slotView.setBlockAmount(amount);
                        } else {
                            newSlotData.slotView.setFullInventoryText();
                        }
                    });

                // Dictionary.Add throws on a duplicate key. addBlocks calls this only when the
                // type is absent.
                blocksOwned.Add(type, newSlotData);
                setInventoryVisuals(inventoryEnabled.value);
                return newSlotData;
            }

            public SlotData addBlocks(BlockType type, uint amount) {
                // For example, calling addBlocks for a new type with amount 3 creates a slot at 0
                // and then sets it to 3. A later call adding 2 reuses that slot and sets it to 5.
                var slot = blocksOwned.get(type).getOrElse(() => createNewSlot(type));
                slot.amountOfItem.value += amount;
                return slot;
            }

            /// <summary>
            /// The Option's foreach runs at most once. At amount 0 nothing happens. At amount 2 the
            /// amount becomes 1 and the slot stays. At amount 1 the amount becomes 0, the view is
            /// removed from the carousel and destroyed, and the entry is dropped.
            /// </summary>
            public void consumeBlock(BlockType type) {
                foreach (var slotData in blocksOwned.get(type)) {
                    var oldAmount = slotData.amountOfItem.value;
                    if (oldAmount < 1) continue;
                    slotData.amountOfItem.value -= 1;

                    if (oldAmount == 1) {
                        backing.slotCarousel.editElements(elements => {
                            elements.Remove(slotData.slotView);
                            Destroy(slotData.slotView.gameObject);
                        });
                        blocksOwned.Remove(type);
                        setInventoryVisuals(inventoryEnabled.value);
                    }
                }
            }

            /// <summary>
            /// Returns 0 for a type that has no slot.
            /// </summary>
            public uint amountOfBlocks(BlockType type) {
                var blockSlot = blocksOwned.get(type);
                return blockSlot.fold(0u, a => a.amountOfItem.value);
            }

            public bool nonEmpty() => blocksOwned.nonEmpty();
            public bool isEmpty() => blocksOwned.isEmpty();

            public void Dispose() => dt.Dispose();
        }

        /// <summary>
        /// Equality and hash combine both fields with Equals and GetHashCode, so the outcome
        /// depends on how the ref and view types define equality.
        /// </summary>
        public struct SlotData : IEquatable<SlotData> {
            public readonly amount_of_item_ref_t amountOfItem;
            public readonly BlockInventorySlot slotView;

            public SlotData(amount_of_item_ref_t amountOfItem, BlockInventorySlot slotView) {
                this.amountOfItem = amountOfItem;
                this.slotView = slotView;
            }

            public override string ToString() => $"SlotData(amountOfItem: {amountOfItem}, slotView: {slotView})";

            public override int GetHashCode() {
                unchecked {
                    int hashCode = 0;
                    hashCode = (hashCode * 397) ^ (amountOfItem != null ? amountOfItem.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (slotView != null ? slotView.GetHashCode() : 0);
                    return hashCode;
                }
            }

            public bool Equals(SlotData other) =>
                amountOfItem.Equals(other.amountOfItem) &&
                slotView.Equals(other.slotView);

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                return obj is SlotData && Equals((SlotData) obj);
            }

            public static bool operator ==(SlotData left, SlotData right) => left.Equals(right);

            public static bool operator !=(SlotData left, SlotData right) => !left.Equals(right);
        }

        /// <summary>
        /// A serializable snapshot of one type and its count, detached from the reactive amount.
        /// </summary>
        public struct BlockInventoryEntry : IEquatable<BlockInventoryEntry> {
            public readonly BlockType type;
            public readonly uint count;

            public BlockInventoryEntry(BlockType type, uint count) {
                this.type = type;
                this.count = count;
            }

            public override string ToString() => $"BlockInventoryEntry(type: {type}, count: {count})";

            public override int GetHashCode() {
                unchecked {
                    int hashCode = 0;
                    hashCode = (hashCode * 397) ^ (type == null ? 0 : type.GetHashCode());
                    hashCode = (hashCode * 397) ^ (int) count;
                    return hashCode;
                }
            }

            public bool Equals(BlockInventoryEntry other) =>
                type.Equals(other.type) &&
                count == other.count;

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                return obj is BlockInventoryEntry
                       && Equals((BlockInventoryEntry) obj);
            }

            public static bool operator ==(BlockInventoryEntry left, BlockInventoryEntry right) =>
                left.Equals(right);

            public static bool operator !=(BlockInventoryEntry left, BlockInventoryEntry right) =>
                !left.Equals(right);
        }

        /// <summary>
        /// Equals delegates to ImmutableArray equality, which compares the underlying array
        /// reference. Two snapshots with identical entries that were built separately are therefore
        /// not equal.
        /// </summary>
        public struct BlockInventoryData : IEquatable<BlockInventoryData> {
            public readonly ImmutableArray<BlockInventoryEntry> blocks;

            /// <summary>
            /// Each entry is written as its block type followed by a uint count, and the entries
            /// are wrapped as an immutable array. Reading maps the result straight into
            /// BlockInventoryData with Some, so the mapping step itself never rejects input.
            /// </summary>
            public static ISerializedRW<BlockInventoryData> rw(ISerializedRW<BlockType> blockTypeRW) {
                var bRW = blockTypeRW.and(
                    SerializedRW.uInteger,
                    (type, count) => new BlockInventoryEntry(type, count),
                    a => a.type, a => a.count
                );
                var blocksRW = SerializedRW.immutableArray(bRW);
                return SerializedRW.map(
                    blocksRW,
                    blocks => new BlockInventoryData(blocks).some(),
                    lbd => lbd.blocks
                );
            }

            /// <summary>
            /// Holds no blocks; usable as a default when no saved inventory exists.
            /// </summary>
            public static readonly BlockInventoryData empty =
                new BlockInventoryData(ImmutableArray<BlockInventoryEntry>.Empty);

            public BlockInventoryData(ImmutableArray<BlockInventoryEntry> blocks) {
                this.blocks = blocks;
            }

            public override string ToString() => $"BlockInventoryData(blocks: {blocks})";

            public override int GetHashCode() {
                unchecked {
                    int hashCode = 0;
                    hashCode = (hashCode * 397) ^ blocks.GetHashCode();
                    return hashCode;
                }
            }

            public bool Equals(BlockInventoryData other) => blocks.Equals(other.blocks);

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                return obj is BlockInventoryData && Equals((BlockInventoryData) obj);
            }

            public static bool operator ==(BlockInventoryData left, BlockInventoryData right) => left.Equals(right);
            public static bool operator !=(BlockInventoryData left, BlockInventoryData right) => !left.Equals(right);
        }
    }
}

/*
 * Runs a tutorial in which the player must destroy listed blocks and then, optionally, place
 * blocks. Init wires reactive values that show a pointer over each block that may be mined next.
 * It starts the tutorial when a wheel or body collider enters the trigger. It advances State from
 * Mining to Placing or Completed as destroy events and inventory checks allow. While the tutorial
 * is running, canMineBlock and canPlaceBlock restrict the player's actions. Every subscription
 * goes into one tracker, so disposing Init stops them all.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Utils;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Components.Forwarders;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.validations;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.Serialization;
using AdvancedInspector;
using JetBrains.Annotations;

namespace Code.Blocks
{
	
		//
		// State transitions:
		//
		//    OnTriggerEnter2D          Mine desired amount of blocks       Place blocks
		//NotStarted ------------> Mining -------------------------> Placing ---------> Completed
		
    public class BlockMiningTutorial : MonoBehaviour {
        /// <summary>
        /// Live tutorial logic for one BlockMiningTutorial. It is built once with the inventory,
        /// the grid and the current interaction mode, and must be disposed to release its
        /// subscriptions.
        /// </summary>
        public class Init: IDisposable {
            private readonly BlockMiningTutorial backing;
            private readonly Option<BlockPlacingTutorial.Init> maybeBlockPlacingTutorial;
            private readonly DisposableTracker tracker = new DisposableTracker();
            private readonly IRxRef<State> _state = RxRef.a(State.NotStarted);

            public void Dispose() => tracker.Dispose();
            public IRxVal<State> state => _state;

	        public Init(
		        BlockMiningTutorial backing,
		        BlockInventory.Init blockInventory,
		        BlockGridManager blockGridManager,
		        IRxVal<MinecraftPlayUI.Init.LoadingFinishedInit.InteractionMode> miningInteractionMode
	        ) {
                this.backing = backing;
                // Counts the required blocks per type. Three listed blocks of type A and one of
                // type B give (A, 3) and (B, 1). The placing tutorial and the inventory check use
                // these counts.
                var blockTypesToBeMined = backing._blocksToMine
					.Select(b => b.blockToMine)
                    .GroupBy(block => block.blockType, (type, blocks) => new BlockTypeAndCount(type, blocks.Count()))
                    .ToImmutableArray().toHeap();
		        
                // True only when the interaction mode is Placing and the tutorial state is
                // Placing. It is handed to the placing tutorial.
                var miningModeMasterSwitch = 
	                miningInteractionMode.map(im => im == MinecraftPlayUI.Init.LoadingFinishedInit.InteractionMode.Placing)
		                .zip(
			                _state.map(state_ => state_ == State.Placing),
			                F.and2
		                );

                // A placing tutorial exists only if one is configured, and it shares this tracker.
                maybeBlockPlacingTutorial = 
	                backing._maybeBlockPlacingTutorial.value.map(b =>
		                new BlockPlacingTutorial.Init(b, blockGridManager, blockTypesToBeMined, tracker, miningModeMasterSwitch)
	                );

                // Starts already completed and is then chained onto each block's destroy event in
                // array order. The placing stage or completion waits on the end of the chain.
                var miningBlocksDestroyed = Future.successful(F.unit);
                {
	                // True only while the interaction mode is Mining and the state is Mining. It
	                // gates every pointer.
	                var onMiningDisabledRxVal = 
		                (miningInteractionMode.map(im => im == MinecraftPlayUI.Init.LoadingFinishedInit.InteractionMode.Mining))
		                .zip(
			                _state.map(state_ => state_ == State.Mining),
			                F.and2
		                );

                    // A constant true, so the first block never waits on a predecessor.
                    IRxVal<bool> previous = RxVal.cached(true);
                    foreach (var blockToMine in backing._blocksToMine) {
                        var onDestroy = blockToMine.blockToMine.gameObject.EnsureComponent<OnDestroyForwarder>().onEvent;
                        // Pointers start hidden, and destroyPossible then drives their visibility.
                        blockToMine.pointer.SetActive(false);
	                    
                        var isMined = onDestroy.toRxVal(false, _ => true);
	                    
	                    {
		                    // A pointer shows while mining is active, the previous block is mined
		                    // (when mineInOrder is set), and this block is not yet mined. With
		                    // ordered blocks A and B, B's pointer stays hidden until A's destroy
		                    // event fires.
		                    var destroyPossible = onMiningDisabledRxVal.zip(
			                    backing.mineInOrder ? previous : RxVal.cached(true),
			                    isMined,
		                        (master, prev, curr) => master && prev && !curr
		                    );
		                    destroyPossible.subscribe(tracker, blockToMine.pointer.SetActive);
	                    }
	                    
                        miningBlocksDestroyed = miningBlocksDestroyed.flatMap(__ => onDestroy);
                        previous = isMined;
                    }
                }

                // Only the first matching collider counts, and only while nothing has started. The
                // subscription is tracked, so disposing Init cancels it.
                tracker.track(
	                backing._triggerEnter2DForwarder.triggerEnter
		                .filter(collider2D =>
			                _state.value == State.NotStarted &&
			                (collider2D.gameObject.layer == (int) Layers.Wheel || collider2D.gameObject.layer == (int) Layers.Body)
		                )
		                .toFuture()
		                .onCompleteCancellable(_ => {
			                backing.onTutorialStarted.invoke();
			                setControlsActive(false);
			                startMining();
		                })
	            );

                // Setting Mining first turns on the mining gate for pointers and canMineBlock.
                // When the destroy chain completes, the flow ends at once if no placing tutorial
                // exists. Otherwise it starts the placing tutorial and enters Placing only if the
                // inventory holds at least the mined count of every type. Failing that check
                // completes the tutorial immediately.
                void startMining() {
                    _state.value = State.Mining;
                    var subscription = miningBlocksDestroyed.onCompleteCancellable(__ => {
                        var maybeBlockPlacing = maybeBlockPlacingTutorial;

                        maybeBlockPlacing.voidFold(
                            complete,
                            blockPlacingTutorial => {
                                blockPlacingTutorial.startTutorial();
                                var allMinedCorrectAmount = blockTypesToBeMined.All(typeAndCount => blockInventory.amountOfBlocks(typeAndCount.type) >= typeAndCount.count);
                                if (allMinedCorrectAmount) {
                                    _state.value = State.Placing;
                                    tracker.track(
	                                    blockPlacingTutorial.allBlocksPlaced.onCompleteCancellable(_ => complete())
                                    );
                                }
                                else {
	                                complete();
                                }
                            }
                        );
                    });
                    tracker.track(subscription);
                }

                // Completed makes outOfTutorial true, which lifts all mining and placing
                // restrictions. Controls are enabled again.
                void complete() {
					_state.value = State.Completed;
					backing.onTutorialComplete.invoke();
		            setControlsActive(true);
                }
            }

            private static void setControlsActive(bool active) {
                // Runs only when a level instance is present. All three control flags take the
                // same value.
                foreach (var levelInit in PlayScreen.instance) {
                    levelInit.setControlsActive(active, active, active);
                }
            }

            /// <summary>
            /// The gating below applies only during Mining and Placing.
            /// </summary>
            private bool outOfTutorial => _state.value == State.NotStarted || _state.value == State.Completed;

            public bool canMineBlock(Block block) => outOfTutorial || canMineTutorialBlock(block);

            /// <summary>
            /// Destroyed blocks fail the Unity truthiness check and are skipped. With mineInOrder,
            /// only the first remaining listed block is allowed: if A of A, B, C is gone, only B
            /// passes. Otherwise any remaining listed block passes.
            /// </summary>
            private bool canMineTutorialBlock(Block block) {
                foreach (var blockToMine in backing._blocksToMine) {
                    var mineTutorialBlock = blockToMine.blockToMine;
                    if (mineTutorialBlock) {
                        if (backing.mineInOrder) return mineTutorialBlock == block;
                        if (mineTutorialBlock == block) return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Without a placing tutorial, placement is allowed only outside the tutorial. With
            /// one, placement is also allowed during Placing when its own position and type check
            /// passes. Mining-stage placement is always refused.
            /// </summary>
            public bool canPlaceBlock(BlockType blockType, Point2D pos) {
                return maybeBlockPlacingTutorial.fold(
                    outOfTutorial,
                    blockPlacingInit => outOfTutorial || _state.value == State.Placing && blockPlacingInit.canPlaceBlock(blockType, pos)
                );
            }
        }

        [Serializable]
        public class BlockToMine {
            [UnityEngine.SerializeField, NotNull] Block _blockToMine;
            [UnityEngine.SerializeField, NotNull] GameObject _pointer;
            public Block blockToMine => _blockToMine;
            public GameObject pointer => _pointer;
        }

        /// <summary>
        /// Enforces array order both for pointer display and for canMineBlock.
        /// </summary>
        [SerializeField] bool mineInOrder;
        [SerializeField, NotNull, NonEmpty] private BlockToMine[] _blocksToMine;
        public BlockToMine[] blocksToMine => _blocksToMine;
        [SerializeField, FormerlySerializedAs("_blockPlacing"), NotNull, CreateDerived]
        private UnityOptionBlockPlacingTutorial _maybeBlockPlacingTutorial;
        [SerializeField, NotNull, CreateDerived, FormerlySerializedAs("onTutorialTriggered")]
        private CodeEvent[] onTutorialStarted;
        [SerializeField, NotNull, CreateDerived] 
        private CodeEvent[] onTutorialComplete;
        [SerializeField, NotNull] private TriggerEnter2D _triggerEnter2DForwarder;
		
        /// <summary>
        /// Stages in the order the tutorial moves through them. No transition goes backwards.
        /// </summary>
        public enum State : byte {
            NotStarted,
            Mining,
            Placing,
            Completed
        }
    }

    [Serializable] public class UnityOptionBlockMiningTutorial : UnityOption<BlockMiningTutorial> {}
}

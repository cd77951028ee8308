/*
 * Runs a staged shop tutorial that introduces one consumable. Entering a trigger collider starts
 * it, then a pause-button click, a click on the upgrade item, receiving the chosen consumable and
 * placing its block each move the State forward until Completed. Every stage is a Future chained
 * with flatMap on the previous one, so a stage's event only counts after the earlier stage
 * finished. Completion callbacks are tracked, so Dispose cancels them. While the tutorial runs,
 * controls are off, the camera chases a configured target and block placement is limited to the
 * single required block.
 */
using System;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Blocks;
using Assets.Code.Screens;
using Assets.Code.Utils;
using Assets.modules.code_events.Events;
using Code.Blocks.MinecraftUpgradables;
using static Code.Blocks.MinecraftUpgradables.Consumables;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using Type = Code.Blocks.MinecraftUpgradables.Consumables.Type;

namespace Code.Blocks {
	public class ShopTutorialTrigger : MonoBehaviour {
		[SerializeField] Type _itemToIntroduce;

		[NotNull, SerializeField, CreateDerived]
		CodeEvent[] onTutorialStart;
		[NotNull, SerializeField, CreateDerived]
		CodeEvent[] _onTutorialComplete;
		[NotNull, SerializeField]
		Transform _cameraTarget;
		[SerializeField] float _cameraChaseDuration;
		[SerializeField] float _cameraZoom;
		[NotNull, SerializeField] BlockPlacingTutorial _blockPlacingTutorial;
		[NotNull, SerializeField] TriggerEnter2D _triggerEnter2DForwarder;

		public Type itemToIntroduce => _itemToIntroduce;

		/// <summary>
		/// Groups the inputs the tutorial Init needs; equality compares all three fields with their
		/// own Equals.
		/// </summary>
		public struct ShopTutorialParams : IEquatable<ShopTutorialParams> {
			public readonly ShopTutorialTrigger backing;
			public readonly IRxVal<bool> isPlacingMode;
			public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> pauseButtonClicked;

			public ShopTutorialParams(
				ShopTutorialTrigger backing, IRxVal<bool> isPlacingMode,
				com.beltelor.TLPLib.Reactive.IObservable<Unit> pauseButtonClicked
			) {
				this.backing = backing;
				this.isPlacingMode = isPlacingMode;
				this.pauseButtonClicked = pauseButtonClicked;
			}

			public override string ToString() =>
				$"ShopTutorialParams(backing: {backing}, isPlacingMode: {isPlacingMode}, pauseButtonClicked: {pauseButtonClicked})";

			/// <summary>
			/// Folds the fields in order, multiplying the running value by 397 before each XOR so
			/// field order matters; a null field contributes 0.
			/// </summary>
			public override int GetHashCode() {
				var hashCode = 0;
				hashCode = (hashCode * 397) ^ (backing == null ? 0 : backing.GetHashCode());
				hashCode = (hashCode * 397) ^ (isPlacingMode == null ? 0 : isPlacingMode.GetHashCode());
				hashCode = (hashCode * 397) ^ (pauseButtonClicked == null ? 0 : pauseButtonClicked.GetHashCode());
				return hashCode;
			}

			public bool Equals(ShopTutorialParams other) =>
				backing.Equals(other.backing) &&
				isPlacingMode.Equals(other.isPlacingMode) &&
				pauseButtonClicked.Equals(other.pauseButtonClicked);

			public override bool Equals(object obj) {
				if (obj == null) return false;
				return obj is ShopTutorialParams && Equals((ShopTutorialParams) obj);
			}

			public static bool operator ==(ShopTutorialParams left, ShopTutorialParams right) => left.Equals(right);
			public static bool operator !=(ShopTutorialParams left, ShopTutorialParams right) => !left.Equals(right);
		}

		public class Init : IDisposable {
			readonly IDisposableTracker tracker = new DisposableTracker();
			readonly ShopTutorialTrigger backing;
			readonly BlockPlacingTutorial.Init blockPlacingInit;
			/// <summary>
			/// Completes on the first click on this tutorial's consumable made while the state is
			/// PurchaseStage; clicks in any other stage are filtered out.
			/// </summary>
			public readonly Future<Unit> gotFreeConsumable;

			public void Dispose() => tracker.Dispose();

			/// <summary>
			/// Listed in the order the chained futures set them; Disabled and Completed both count
			/// as inactive.
			/// </summary>
			public enum State : byte { Disabled, StartedStage, SelectStage, PurchaseStage, PlacingStage, Completed }

			readonly IRxRef<State> _state = RxRef.a(State.Disabled);
			public IRxVal<State> state => _state;
			public bool isActive() => _state.value != State.Completed && _state.value != State.Disabled;

			public Init(
				ShopTutorialParams tutorialParams, BlockGridManager blockGridManager,
				MinecraftUpgradeBinding.Init upgradeBinding,
				Consumable consumable, com.beltelor.TLPLib.Reactive.IObservable<Consumable> clickedConsumable
			) {
				backing = tutorialParams.backing;
				// The placing tutorial requires exactly one block of the consumable's block type.
				var requiredBlock =
					new[] { new BlockTypeAndCount(consumable.item.blockType, 1) }.ToImmutableArray().toHeap();
				blockPlacingInit = new BlockPlacingTutorial.Init(
					backing._blockPlacingTutorial, blockGridManager, requiredBlock, tracker,
					tutorialParams.isPlacingMode
				);
				// initialize all stages
				gotFreeConsumable = clickedConsumable
					.filter(toolOrConsumable => _state.value == State.PurchaseStage && toolOrConsumable == consumable)
					.discardValue()
					.toFuture();

				// Only a Wheel- or Body-layer collider entering while the state is still Disabled
				// starts the tutorial, and the future keeps just the first such entry.
				var wheelArrived = backing._triggerEnter2DForwarder.triggerEnter
					.filter(collider2D =>
						_state.value == State.Disabled &&
						(collider2D.gameObject.layer ==
						 (int) unity_setting_handles.Layers.Wheel ||
						 collider2D.gameObject.layer ==
						 (int) unity_setting_handles.Layers.Body))
					.toFuture();

				tracker.track(wheelArrived.onCompleteCancellable(_ => {
					_state.value = State.StartedStage;
					setTutorialActive(true);
				}));

				// The pause-button future is made only after wheelArrived completes, so clicks
				// before the tutorial starts don't advance it.
				var showedShopUI = wheelArrived.flatMap(_ => tutorialParams.pauseButtonClicked.toFuture());

				tracker.track(showedShopUI.onCompleteCancellable(_ => _state.value = State.SelectStage));

				var tappedConsumableItem = showedShopUI.flatMap(_ => upgradeBinding.onClick.toFuture());
				tracker.track(tappedConsumableItem.onCompleteCancellable(_ => _state.value = State.PurchaseStage));

				// gotFreeConsumable was already subscribed in the constructor, so its
				// PurchaseStage check, not this chaining, is what stops earlier clicks from
				// completing it.
				var gotConsumable = tappedConsumableItem.flatMap(_ => gotFreeConsumable);
				tracker.track(gotConsumable.onCompleteCancellable(_ => {
					_state.value = State.PlacingStage;
					blockPlacingInit.startTutorial();
				}));

				// Once BlockPlacingTutorial reports all required blocks placed, the state becomes
				// Completed and controls and camera are restored.
				var placedBlockSuccessfully =
					gotConsumable.flatMap(__ => blockPlacingInit.allBlocksPlaced);
				tracker.track(placedBlockSuccessfully.onCompleteCancellable(_ => {
					_state.value = State.Completed;
					setTutorialActive(false);
				}));
			}

			/// <summary>
			/// Outside the tutorial any placement is allowed; during it, only PlacingStage allows
			/// placement, and only where BlockPlacingTutorial accepts the type and position.
			/// Example: in SelectStage isActive is true and the stage test fails, so the result is
			/// false.
			/// </summary>
			public bool canPlaceBlock(BlockType blockType, Point2D pos) =>
				!isActive() || _state.value == State.PlacingStage && blockPlacingInit.canPlaceBlock(blockType, pos);

			/// <summary>
			/// Starting fires onTutorialStart, turns controls off and starts the camera chase;
			/// finishing fires _onTutorialComplete, turns controls back on and resets the chase.
			/// </summary>
			void setTutorialActive(bool setActive) {
				(setActive ? backing.onTutorialStart : backing._onTutorialComplete).invoke();
				setControlsActive(!setActive);
				setCameraChase(setActive);
			}
			
			void setControlsActive(bool active) {
				// The loop body runs once per element of PlayScreen.instance, so with no element
				// the controls stay as they are.
				foreach (var init in PlayScreen.instance)
					init.setControlsActive(active, active, active);
			}

			void setCameraChase(bool set) {
				foreach (var init in PlayScreen.instance) {
					if (set)
						init.setChase(
							backing._cameraTarget,
							backing._cameraChaseDuration, backing._cameraZoom
						);
					else
						init.resetChase(backing._cameraChaseDuration);
				}
			}
		}
	}

	[Serializable] public class UnityOptionShopTutorialTrigger :
		UnityOption<ShopTutorialTrigger> {}
}

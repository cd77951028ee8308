/*
 * Shows the indicator for one mining tool in response to a stream of optional tools. A tool value
 * activates that tool's GameObject, fires its CodeEvent array and schedules the indicator to hide
 * after _activeTime, while an empty value hides every indicator at once. The MonoBehaviour only
 * holds inspector references; Init subscribes to the stream and owns the subscription through a
 * DisposableTracker, so disposing Init ends it.
 */
using System;
using AdvancedInspector;
using com.beltelor.TLPLib.dispose;
using JetBrains.Annotations;
using UnityEngine;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;

namespace Code.Blocks {
	public class NoToolIndicator : MonoBehaviour {
		[SerializeField] Duration _activeTime;
		[NotNull] [SerializeField] GameObject _axe;
		[NotNull] [SerializeField] GameObject _pickaxe;
		[NotNull] [SerializeField] GameObject _shovel;
		[NotNull] [SerializeField] GameObject _waterBucket;
		[NotNull] [SerializeField] GameObject _lavaBucket;
		[NotNull] [SerializeField, CreateDerived] CodeEvent[] onAxe = CodeEvent.empty;
		[NotNull] [SerializeField, CreateDerived] CodeEvent[] onPickaxe = CodeEvent.empty;
		[NotNull] [SerializeField, CreateDerived] CodeEvent[] onShovel = CodeEvent.empty;
		[NotNull] [SerializeField, CreateDerived] CodeEvent[] onWaterBucket = CodeEvent.empty;
		[NotNull] [SerializeField, CreateDerived] CodeEvent[] onLaveBucket = CodeEvent.empty;
		
		public class Init : IDisposable {
			readonly DisposableTracker tracker = new DisposableTracker();

			public Init(
				NoToolIndicator backing, com.beltelor.TLPLib.Reactive.IObservable<Option<MiningTools.MiningTool>> forceStopAnimations
			) {
				// Hides all five indicators, once at construction so each starts hidden and again
				// whenever the stream yields no tool.
				void resetProgressBars() {
					backing._axe.SetActive(false);
					backing._pickaxe.SetActive(false);
					backing._shovel.SetActive(false);
					backing._waterBucket.SetActive(false);
					backing._lavaBucket.SetActive(false);
				}
				
				// These captured locals are shared across emissions: the pending hide timer and
				// the action it would run, so a later emission can cancel it or run the hide at
				// once.
				IDisposable delayCoroutine = F.emptyDisposable;
				tracker.track(delayCoroutine);
				Action delayActionOnCorrectTool = () => { };
				
				resetProgressBars();
				forceStopAnimations.subscribe(tracker, opt => {
					if (opt.valueOut(out var miningTool)) {
						void setIndicator (
							GameObject indicatorParent, Option<MiningTools.MiningTool> maybeTool,
							CodeEvent[] onCorrectTool
						) {
							// Example: with miningTool = Shovel only the shovel call gets true,
							// and the other four calls deactivate their indicators, so at most one
							// indicator stays active per emission.
							var isCorrectTool = maybeTool.exists(tool => miningTool == tool);
							indicatorParent.SetActive(isCorrectTool);

							if (isCorrectTool) {
								onCorrectTool.invoke();

								// Cancels the previous hide timer before scheduling a new one, so
								// a timer from an earlier emission cannot switch this indicator
								// off before its own _activeTime has passed.
								delayCoroutine.Dispose();
								delayActionOnCorrectTool = () =>
									indicatorParent.SetActive(false);
								delayCoroutine =
									ASync.WithDelay(backing._activeTime,
										delayActionOnCorrectTool, backing);
							}
						}

						setIndicator(backing._pickaxe, MiningTools.MiningTool.Pickaxe.some(), backing.onPickaxe);
						setIndicator(backing._axe, MiningTools.MiningTool.Axe.some(), backing.onAxe);
						setIndicator(backing._shovel, MiningTools.MiningTool.Shovel.some(), backing.onShovel);
						setIndicator(backing._waterBucket, MiningTools.MiningTool.WaterBucket.some(), backing.onWaterBucket);
						setIndicator(backing._lavaBucket, MiningTools.MiningTool.LavaBucket.some(), backing.onLaveBucket);
					} else {
						resetProgressBars();
						// Runs the last scheduled hide right away and then cancels its timer;
						// before any tool has arrived this is the empty lambda.
						delayActionOnCorrectTool();
						delayCoroutine.Dispose();
					}
				});
			}

			public void Dispose() => tracker.Dispose();
		}
	}
}

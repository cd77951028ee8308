/*
 * Scales a transform up to endScale and back in response to a mining animation value. Start plays
 * the scale-in tween and Stop plays the scale-out tween. ForceStop jumps to the end of the
 * scale-out tween, restoring the starting scale without animating. Both tweens are built once from
 * the scale the transform had when Init was created, and Dispose puts that scale back.
 */
using System;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
	public class ScaleInOutTween : MonoBehaviour {
		[SerializeField] Vector3 endScale;
		[SerializeField] float scaleInDuration = .1f;
		[SerializeField] float scaleOutDuration = .4f;

		public class Init : IDisposable {
			readonly DisposableTracker tracker = new DisposableTracker();
			public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> onScaleOutFinish;
			public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> onScaleInStart;
			readonly TweenManager scaleInTweenManager;
			readonly TweenManager scaleOutTweenManager;
			readonly ScaleInOutTween backing;
			readonly Vector3 startScale;

			public Init(
				ScaleInOutTween backing,
				IRxVal<BlockActionIndicator.MiningAnimations> showMiningTool
			) {
				this.backing = backing;
				startScale = backing.transform.localScale;
				
				scaleInTweenManager = Tweener.tweenScale(
						backing.transform, startScale, backing.endScale,
						Eases.expoInOut, backing.scaleInDuration
					).managed();
				tracker.track(scaleInTweenManager);

				scaleOutTweenManager = Tweener.tweenScale(
						backing.transform, backing.endScale, startScale,
						Eases.expoInOut, backing.scaleOutDuration
					).managed();
				tracker.track(scaleOutTweenManager);

				// These expose the tweens' start and end events as Unit streams for listeners.
				onScaleOutFinish = scaleOutTweenManager.onEnd.map(_ => F.unit);
				onScaleInStart = scaleInTweenManager.onStart.map(_ => F.unit);
				
				// subscribe to animation indicator
				showMiningTool.subscribe(tracker, miningAnimation => {
					var start = miningAnimation == BlockActionIndicator.MiningAnimations.Start;
					var stop = miningAnimation == BlockActionIndicator.MiningAnimations.Stop;
					var forceStop = miningAnimation == BlockActionIndicator.MiningAnimations.ForceStop;
					if (start) {
						scaleIn();
					} else if (stop) {
						scaleOut();
					} else if(forceStop) {
						scaleOutTweenManager.stop();
						// Applying the state at the full duration sets the scale-out end point,
						// startScale, immediately.
						scaleOutTweenManager.timeline.applyStateAt(
							scaleOutTweenManager.timeline.duration);
					}
				});
			}

			/// <summary>
			/// Stops the opposite tween first, so only one tween drives localScale at a time;
			/// scaleOut does the same in reverse.
			/// </summary>
			void scaleIn() {
				scaleOutTweenManager.stop();
				scaleInTweenManager.play(true);
			}

			void scaleOut() {
				scaleInTweenManager.stop();
				scaleOutTweenManager.play(true);
			}

			public void Dispose() {
				// The scale is restored before the tweens are released, so an unfinished tween
				// can't leave the transform resized.
				backing.transform.localScale = startScale;
				tracker.Dispose();
			}
		}
	}
}

/*
 * Shows a mining tool animation on a block, driven by reactive inputs. Init binds the sprite to
 * spriteChanged and toggles the renderer around a scale-in/out tween. It also builds a looping
 * rotation timeline that Start plays and that Stop or ForceStop halts. Everything Init subscribes
 * to or creates is registered in one tracker, so disposing Init tears it all down.
 */
using System;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Tween.fun_tween;
using UnityEngine;

namespace Code.Blocks {
  public class VisualMineEffect : MonoBehaviour {
    [Serializable]
    public class TweenParameters {
      [SerializeField] Transform[] _targets;
      [SerializeField] Vector3 _startValue;
      [SerializeField] Vector3 _endValue;
      [SerializeField] float _duration = 1;

      /// <summary>
      /// Summary of the start value, end value and duration in seconds.
      /// </summary>
      public override string ToString() => $"{startValue} to {endValue}: {duration}s";

      public Transform[] targets => _targets;
      public Vector3 startValue => _startValue;
      public Vector3 endValue => _endValue;
      public float duration => _duration;
    }

    [SerializeField, NotNull] TweenParameters _toolRotateTweenParameters;
    [SerializeField, NotNull] ScaleInOutTween _toolScaleInOutTween;
    [SerializeField, NotNull] SpriteRenderer _spriteRenderer;

    [SerializeField, CreateDerived, NotNull]
    CodeEvent[] _onStart = CodeEvent.empty;
    
    [SerializeField, CreateDerived, NotNull]
    CodeEvent[] _onStop = CodeEvent.empty;
    
    public class Init : IDisposable {
      readonly DisposableTracker tracker = new DisposableTracker();
    
      public Init(
        VisualMineEffect backing,
        IRxVal<Sprite> spriteChanged,
        IRxVal<BlockActionIndicator.MiningAnimations> showMiningTool,
        com.beltelor.TLPLib.Reactive.IObserver<Unit> miningAnimationEnd
      ) {
        var scaleInOutTween = new ScaleInOutTween.Init(backing._toolScaleInOutTween, showMiningTool);
        tracker.track(scaleInOutTween);
        
        spriteChanged.subscribe(tracker, sprite => backing._spriteRenderer.sprite = sprite);
        // The renderer turns on when scaling in starts and turns off only once scaling out
        // finishes; it starts hidden.
        scaleInOutTween.onScaleInStart.map(_ => true)
          .join(scaleInOutTween.onScaleOutFinish.map(_ => false))
          .toRxVal(false)
          .subscribe(tracker, enabled => backing._spriteRenderer.enabled = enabled);
        
        var rotateParams = backing._toolRotateTweenParameters;
        var builder = TweenTimeline.Builder.create();
        // Each target's rotation is appended in turn, then a callback at the end of the timeline
        // pushes to miningAnimationEnd.
        foreach (var target in rotateParams.targets)
          builder.append(Tweener.tweenLocalRotation(
            target, rotateParams.startValue, rotateParams.endValue, Eases.sineInOut, rotateParams.duration
          ));
        builder.append(new TweenCallback(_ => miningAnimationEnd.push(F.unit)));
        var rotateTweenManager = builder.build().managed(TweenManager.Loop.foreverYoYo);
        
        tracker.track(rotateTweenManager);
        // Any value other than Start, Stop or ForceStop leaves the tween untouched.
        showMiningTool.subscribe(tracker, miningAnimation => {
          var showTool = miningAnimation == BlockActionIndicator.MiningAnimations.Start;
          var stopTool = miningAnimation == BlockActionIndicator.MiningAnimations.Stop;
          var instaStopTool = miningAnimation == BlockActionIndicator.MiningAnimations.ForceStop;

          if (showTool) {
            backing._onStart.invoke();
            rotateTweenManager.play(true);
          }
          else if (stopTool || instaStopTool) {
            backing._onStop.invoke();
            rotateTweenManager.stop();
            // ForceStop also snaps every target to the timeline's end state instead of leaving it
            // mid-swing.
            if (instaStopTool) {
              rotateTweenManager.timeline.applyStateAt(rotateTweenManager.timeline.duration);
            }
          }
        });
      }
    
      public void Dispose() => tracker.Dispose();
    }
  }
}

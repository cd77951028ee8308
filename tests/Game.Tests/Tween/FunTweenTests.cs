using System.Collections.Generic;
using System.Reflection;
using com.beltelor.TLPLib.Tween.fun_tween;
using Xunit;

namespace Game.Tests.Tween {
  /// <summary>
  /// The rules the game's tweened screens and blocks rest on: eases end on their values, timelines run their elements
  /// in order both ways, loops and yo-yos, time scale, and stopping, resuming, rewinding and reversing a manager.
  /// </summary>
  public class FunTweenTests : EngineTest {
    [Fact]
    public void everyEaseGoesFromZeroToOneSoTweensEndOnTheirValues() {
      foreach (var field in typeof(Eases).GetFields(BindingFlags.Public | BindingFlags.Static)) {
        var ease = (Ease) field.GetValue(null);
        near(0, ease(0), 1e-5f);
        near(1, ease(1), 1e-5f);
      }
      Assert.True(Eases.backOut(0.5f) > 1);

      var count = 10;
      var counting = Tweener.a(TweenOps.tween(TweenOps.intCeiled, 10, 20, false, Eases.linear, 1), 0, (c, _, __) => count = c);
      counting.setRelativeTimePassed(0, 0.01f, true, false);
      Assert.Equal(11, count);
      counting.setRelativeTimePassed(0, 1, true, false);
      Assert.Equal(20, count);
    }

    [Fact]
    public void aTimelineRunsItsElementsInOrderForwardsAndBackBackwards() {
      var log = new List<string>();
      float x = -1, y = -1;
      var timeline = TweenTimeline.Builder.create()
        .append(new TweenCallback(forwards => log.Add($"start {forwards}")))
        .append(Tweener.tweenFloat(0, 1, Eases.linear, 0.4f, v => x = v))
        .append(new TweenCallback(_ => log.Add($"x done at {x}")))
        .insert(0.2f, Tweener.tweenFloat(0, 1, Eases.linear, 0.4f, v => y = v))
        .append(new TweenCallback(_ => log.Add("end")))
        .build();
      Assert.Equal(0.6f, timeline.duration, 3);
      var manager = timeline.managed();
      var ends = 0;
      manager.onEnd.subscribe(com.beltelor.TLPLib.dispose.NoOpDisposableTracker.instance, _ => ends++);

      manager.play();
      Assert.Equal(new[] { "start True" }, log);
      near(0, x);
      Assert.Equal(-1, y);
      seconds(0.3f);
      near(0.75f, x, 0.06f);
      near(0.25f, y, 0.06f);
      seconds(0.4f);
      Assert.Equal(new[] { "start True", "x done at 1", "end" }, log);
      Assert.Equal(1, ends);

      log.Clear();
      manager.play(false);
      Assert.Equal(new[] { "end" }, log);
      seconds(0.3f);
      near(0.25f, y, 0.06f);
      near(0.75f, x, 0.06f);
      seconds(0.4f);
      Assert.Equal(new[] { "end", "x done at 1", "start False" }, log);
      near(0, x);
      near(0, y);
      Assert.Equal(2, ends);
    }

    [Fact]
    public void yoYoLoopsGoThereAndBackForeverOrOnceAtTheManagersTimeScale() {
      float forever = 0, once = 0;
      var foreverManager = Tweener.tweenFloat(0, 1, Eases.linear, 0.2f, v => forever = v).managed(TweenManager.Loop.foreverYoYo);
      var onceManager = Tweener.tweenFloat(0, 1, Eases.linear, 0.2f, v => once = v).managed(TweenManager.Loop.singleYoYo);
      onceManager.timescale = 0.5f;
      var onceEnds = 0;
      onceManager.addOnEndCallback(_ => onceEnds++);
      foreverManager.play();
      onceManager.play();

      seconds(0.2f);
      near(1, forever, 0.01f);
      near(0.5f, once, 0.01f);
      seconds(0.2f);
      near(0, forever, 0.01f);
      near(1, once, 0.01f);
      seconds(0.5f);
      near(0.5f, forever, 0.1f);
      near(0, once);
      Assert.Equal(1, onceEnds);
      seconds(2.05f);
      near(0, once);
      Assert.Equal(1, onceEnds);
      near(0.75f, forever, 0.15f);
    }

    [Fact]
    public void stopPausesPlayResumesAnEndedPlaybackRewindsAndReverseTurnsOnlyAPlayingManager() {
      float v = -1;
      var manager = Tweener.tweenFloat(0, 1, Eases.linear, 0.4f, f => v = f).managed();
      var starts = 0;
      manager.onStart.subscribe(com.beltelor.TLPLib.dispose.NoOpDisposableTracker.instance, _ => starts++);

      manager.play();
      seconds(0.2f);
      manager.stop();
      var stoppedAt = v;
      seconds(0.2f);
      Assert.Equal(stoppedAt, v);
      manager.play();
      seconds(0.3f);
      near(1, v);
      Assert.Equal(1, starts);

      manager.play();
      near(0, v);
      Assert.Equal(2, starts);
      seconds(0.2f);
      manager.reverse();
      seconds(0.2f);
      near(0, v, 0.01f);

      manager.play();
      seconds(0.2f);
      manager.stop().reverse();
      seconds(0.1f);
      near(0.5f, v, 0.06f);
      manager.timeline.applyStateAt(manager.timeline.duration);
      near(1, v);
    }
  }
}

/*
 * Tests the watch-ad button by building it inactive with its active and inactive looks and a
 * countdown Text, then wrapping it in an Init with a prefs key and a 30 second cooldown. Clicks go
 * through UIClickForwarder and are counted from init.uiClick. The engine loop is then reset and
 * the button rebuilt, which shows that the cooldown's stored time, kept under the same key,
 * outlasts a restart.
 */
using System;
using Assets.Code.Screens.LevelFinish;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Screens {
  /// <summary>Job 19: the level-finished screen's "watch an ad" button, clickable only after its cooldown, which
  /// counts down on the button and is kept across restarts.</summary>
  public class WatchAdButtonTests : EngineTest {
    /// <summary>
    /// Both the Init and the test's direct edit of the stored time read this prefs key.
    /// </summary>
    const string key = "watch-ad-cooldown";

    (WatchIncentivizedAdButton, WatchIncentivizedAdButton.Init) button() {
      var go = inactive("watch ad");
      GameObject active = new GameObject("active"), inactiveLook = new GameObject("inactive");
      var countDown = new GameObject("count down").AddComponent<Text>();
      var b = add<WatchIncentivizedAdButton>(go, ("active", active), ("inactive", inactiveLook), ("countDown", countDown));
      var init = new WatchIncentivizedAdButton.Init(b, key, 30.seconds());
      go.SetActive(true);
      return (b, init);
    }

    static (bool active, bool inactive, string countDown) shown(WatchIncentivizedAdButton b) => (
      get<GameObject>(b, "active").activeSelf, get<GameObject>(b, "inactive").activeSelf, get<Text>(b, "countDown").text);

    [Fact]
    public void theButtonCoolsDownAfterAnAdCountingDownAndOnlyThenTakesClicksAgain() {
      var (b, init) = button();
      var clicks = 0;
      init.uiClick.subscribe(NoOpDisposableTracker.instance, _ => clicks++);
      // Just over a second passes before the look is read. With no ad watched yet, the button
      // shows its active look and passes the click on.
      seconds(1.02f);
      Assert.Equal((true, false), (shown(b).active, shown(b).inactive));
      b.GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());
      Assert.Equal(1, clicks);

      // Starting the cooldown switches the button to its inactive look. After one second the
      // countdown shows 29 seconds left and clicks are not counted.
      init.resetCooldownTimer();
      seconds(1);
      Assert.Equal((false, true, "00:29"), shown(b));
      b.GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());
      Assert.Equal(1, clicks);

      // After a restart the rebuilt button still reports the cooldown as running.
      EngineLoop.reset();
      (b, init) = button();
      seconds(1.02f);
      Assert.False(init.adCooldownFinished);
      Assert.Equal((false, true), (shown(b).active, shown(b).inactive));

      // Moving the stored time back 31 seconds, more than the 30 second cooldown, means the button
      // built after the next restart reports the cooldown finished.
      var finishedAt = PrefVal.player.dateTime(key, DateTime.MinValue);
      finishedAt.value -= TimeSpan.FromSeconds(31);
      EngineLoop.reset();
      (b, init) = button();
      seconds(1.02f);
      Assert.True(init.adCooldownFinished);
      Assert.Equal((true, false), (shown(b).active, shown(b).inactive));
    }
  }
}

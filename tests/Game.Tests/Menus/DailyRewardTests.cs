using System;
using System.Linq;
using Assets.Code.Daily;
using com.beltelor.TLPLib.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Jobs 25 and 9: the daily reward, collected on the way from the start screen once a day, grows with
  /// the streak of days played in a row (each fifth day a box) and starts again after a missed day; only the day's
  /// reward is marked current.</summary>
  public class DailyRewardTests : MenuTest {
    [Fact]
    public void theRewardIsCollectedOnceADayOnTheWayToTheWorlds() {
      start();
      click("start/_start", 30);
      Assert.Equal("DailyReward", game.screen);
      Assert.Equal("Day 1", UnityEngine.Object.FindObjectsOfType<DailyRewardDayBinding>().Single(d => d.activeBackground.activeSelf).dayText.text);
      click("_prefab(Clone)/collect", 200);
      Assert.Equal("WorldSelect", game.screen);
      // Day 1 gives 75 coins.
      Assert.Equal(75, PlayerPrefs.GetInt("currency-total"));
      Assert.Equal("1", events("claim_daily_reward")[0]["day_number"]);

      start(); // later the same day
      click("start/_start");
      Assert.Equal("WorldSelect", game.screen);
    }

    [Theory]
    [InlineData(1, 0, 150, 0, 1)] // played yesterday: day 2
    [InlineData(1, 3, 0, 1, 3)] // the fifth day in a row: a free box, shown in the middle of days 3 to 7
    [InlineData(2, 3, 75, 0, 1)] // a day missed: day 1 again
    public void theStreakOfDaysInARowChoosesTheReward(int lastPlayedDaysAgo, int streak, int coins, int boxes, int firstShownDay) {
      PrefVal.player.dateTime("last-play-day", default).value = DateTime.Today.AddDays(-lastPlayedDaysAgo);
      PlayerPrefs.SetInt("daily-reward-streak", streak);
      // The claimed flag is set, yet a reward still comes, so it only counts for the last day
      // played.
      PlayerPrefs.SetInt("claimed-todays-reward", 1);
      start();
      click("start/_start", 30);
      var shown = UnityEngine.Object.FindObjectsOfType<DailyRewardDayBinding>().Where(d => d.gameObject.activeInHierarchy);
      // The first day shown is taken by sibling order, not by the order objects are found.
      Assert.Equal("Day " + firstShownDay, shown.OrderBy(d => d.transform.GetSiblingIndex()).First().dayText.text);
      click("_prefab(Clone)/collect", 250);
      Assert.Equal("WorldSelect", game.screen);
      Assert.Equal((coins, boxes), (PlayerPrefs.GetInt("currency-total"), PlayerPrefs.GetInt("free-boxes")));
    }
  }
}

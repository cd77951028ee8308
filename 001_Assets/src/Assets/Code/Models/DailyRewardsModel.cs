/*
 * Stores a daily-reward streak in player prefs and decides, when the model is built, whether
 * today's reward can be claimed. The constructor compares the stored last play day with today's
 * local date. On a new day it clears the claimed flag and either extends the streak by one, when
 * exactly one day has passed, or resets it to 0; then it stores today. claimReward marks today as
 * claimed and reports the claim, and getDailyRewardByDay maps a day index to a coin or box reward.
 */
using System;
using DailyRewards = Assets.Code.Daily.DailyRewards;
using Assets.Code.Init;
using Assets.Code.Screens;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Data.typeclasses;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Models {
  public class DailyRewardsModel {
    private readonly LORVARELAnalytics analytics;
    private readonly PrefVal<uint> _streakLength;
    public uint streakLength => _streakLength.value;
    public bool isDailyRewardAvailable => !claimed.value;

    private readonly PrefVal<bool> claimed;
    private readonly PrefVal<DateTime> lastPlayDay;
    public readonly DateTime nextRewardAvailableAt;

    public DailyRewardsModel(LORVARELAnalytics analytics) {
      this.analytics = analytics;
      var now = DateTime.Now;
      var todayDate = now.Date;
      _streakLength = PrefVal.player.uinteger("daily-reward-streak");
      lastPlayDay = PrefVal.player.dateTime("last-play-day", now);
      claimed = PrefVal.player.boolean("claimed-todays-reward");
      // If the last play was yesterday, a streak of 4 becomes 5; if it was three days ago, the
      // streak becomes 0. On the same day this block is skipped, so a reward already claimed stays
      // claimed.
      if (lastPlayDay.value.Date != todayDate) {
        claimed.value = false;
        _streakLength.value = todayDate - lastPlayDay.value.Date == TimeSpan.FromDays(1)
          ? _streakLength.value + 1
          : 0;
      }

      lastPlayDay.value = todayDate;
      // Midnight at the start of tomorrow, local time, fixed when the model is built.
      nextRewardAvailableAt = todayDate.AddDays(1);
    }

    public void registerDConsole(DConsoleRegistrar r, LazyVal<DailyRewards.Init> view, ScreenController sc) {
      r.registerToggle("claimed", claimed);
      r.registerNumeric("streakLength", _streakLength, Numeric.uInteger);
      r.register("Set last play day yesterday", () => lastPlayDay.value = DateTime.Now.AddDays(-1));
      r.register("Show screen", () => sc.goToNextScreen(view.strict.updateForChangeScreen(sc.active.value)));
    }

    public void claimReward() {
      claimed.value = true;
      // The stored streak plus one is reported, so a stored streak of 0 is reported as 1.
      analytics.report(new AE_ClaimDailyReward(_streakLength.value + 1));
    }

    /// <summary>
    /// Every fifth day gives a box worth day / 5, and every other day gives 75 coins per day. Day 3
    /// gives 225 coins and day 10 gives BoxReward(2); day 0 also takes the box branch, with 0.
    /// </summary>
    public DailyReward getDailyRewardByDay(int day) => new DailyReward(
      day % 5 == 0
        ? Either<DailyReward.CoinReward, DailyReward.BoxReward>.Right(new DailyReward.BoxReward(day / 5))
        : Either<DailyReward.CoinReward, DailyReward.BoxReward>.Left(new DailyReward.CoinReward(75 * day))
    );

    public struct DailyReward {
      public struct CoinReward {
        public readonly int amount;
        public CoinReward(int amount) => this.amount = amount;
      }

      public struct BoxReward {
        public readonly int amount;
        public BoxReward(int amount) => this.amount = amount;
      }

      public readonly Either<CoinReward, BoxReward> reward;
      public DailyReward(Either<CoinReward, BoxReward> reward) => this.reward = reward;
    }
  }
}

/*
 * Keeps one extra world unlocked for a week at a time and stores the chosen index and expiry date
 * in player prefs. When the stored expiry is today or earlier, unlockWorldIfNeeded picks the next
 * index and unlocks that world until the next Friday. needNotification reports the world that will
 * come next and the current expiry date, unless that world is already permanently unlocked.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using Assets.Code.Models;
using static System.Math;
using com.beltelor.TLPLib.Data;

namespace Assets.Code {
  public static class WorldUnlocker {
    const DayOfWeek CHANGE_ON_WEEKDAY = DayOfWeek.Friday;
    static readonly PrefVal<int> unlockedWorldIdx = PrefVal.player.integer(
      "unlocked-world-idx", 0
    );
    static readonly PrefVal<DateTime> worldUnlockedTill = PrefVal.player.dateTime(
      "world-unlocked-till", DateTime.Now.Date
    );

    public static void unlockWorldIfNeeded(ImmutableArray<WorldModel> wModels) {
      if (worldUnlockedTill.value <= DateTime.Now.Date) {
        // The Option holds at most one index, so the body runs once or not at all; the new expiry
        // is saved before the world is unlocked until that date.
        foreach (var newIdx in nextWorldIdx(wModels)) {
          worldUnlockedTill.value = getNextDayOfTheWeek(CHANGE_ON_WEEKDAY);
          unlockedWorldIdx.value = newIdx;
          wModels[unlockedWorldIdx.value].unlockTimed(worldUnlockedTill.value);
        }
      }
    }

    static Option<int> nextWorldIdx(ImmutableArray<WorldModel> wModels) =>
      nextWorldIdx(unlockedWorldIdx.value, wModels.Length);

    /// <summary>
    /// With two or fewer worlds, nothing rotates. Otherwise the index advances and wraps, but never
    /// to 0. Example: with 4 worlds, index 3 gives (3+1)%4 = 0, which is raised to 1.
    /// </summary>
    public static Option<int> nextWorldIdx(int currentUnlockedWorldIdx, int worldCount) =>
      worldCount <= 2 ? Option<int>.None : Max(1, (currentUnlockedWorldIdx + 1) % worldCount).some();

    /// <summary>
    /// The index is also None when it lies outside wModels.
    /// </summary>
    public static Option<Tpl<DateTime, WorldModel>> needNotification(ImmutableArray<WorldModel> wModels) =>
      nextWorldIdx(wModels)
       .flatMap(idx => wModels.get(idx))
       .filter(wm => !wm.isUnlocked)
       .map(wm => F.t(worldUnlockedTill.value, wm));

    static DateTime getNextDayOfTheWeek(DayOfWeek day) {
      var currentTime = DateTime.Now.Date;
      // Returns a date 1 to 7 days ahead, never today. Example: on a Wednesday, (3 − 5 + 7) % 7 =
      // 5 gives 2 days; on a Friday, 0 gives 7 days.
      return currentTime.AddDays(7 - ((int) DateTime.Now.DayOfWeek - (int) day + 7) % 7);
    }
  }
}

/*
 * Holds the results of a finished or quit level as nested records. Common data sits at the core
 * and is wrapped by normal data (stars and a first-time flag). The normal data is in turn wrapped
 * by the FKR data (an optional coin multiplier) and the advanced data (flips and a perfect run),
 * and the RC data (finish place) wraps the FKR data. Building the common data changes persisted
 * state: it updates a finish counter and the player advantage. The other classes compare and hash
 * by their fields, and the advanced data can check an achievement against a run.
 */
using System;
using static Assets.Code.Daily.DailyRewards;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Models {
  public class LevelCompletedCommonData {
    const string FINISHED_TIMES = "finished-times";
    public readonly float time, averageFPS, distance, maxSpeed;
    public readonly bool testModeRestart;
    public readonly PrefVal<uint> finishedTimes;
    public readonly CoinsReward coinsReward;
    public readonly LevelCompleteState state;

    /// <summary>
    /// Each call to this constructor changes persisted state, so building it twice for one run
    /// counts the run twice and moves the advantage twice. The levelDifficulty argument is used
    /// here but not stored.
    /// </summary>
    public LevelCompletedCommonData(float time, float averageFps, float distance, float maxSpeed, bool testModeRestart,
      LevelDifficulty levelDifficulty, CoinsReward coinsReward, LevelCompleteState state
    ) {
      this.time = time;
      averageFPS = averageFps;
      this.distance = distance;
      this.maxSpeed = maxSpeed;
      this.testModeRestart = testModeRestart;
      this.coinsReward = coinsReward;
      this.state = state;
      finishedTimes = PrefVal.player.uinteger(FINISHED_TIMES);
      // Only FinishedWon and FinishedLost add to the counter; Quit leaves it unchanged.
      if (state.isFinished()) finishedTimes.value += 1;
      // A win lowers the advantage by one, while a loss or a quit raises it by one, each kept
      // within 0 and the cap held by LevelDifficulty.
      if (state.isWon()) {
        levelDifficulty.decreasePlayerAdvantage();
      }
      else {
        levelDifficulty.increasePlayerAdvantage();
      }
    }
  }

  public class LevelCompletedNormalData : IEquatable<LevelCompletedNormalData> {
    public readonly LevelCompletedCommonData commonData;
    public readonly int achievementStars;
    public readonly bool firstTimeExperience;

    public LevelCompletedNormalData(LevelCompletedCommonData commonData, int achievementStars, bool firstTimeExperience) {
      this.commonData = commonData;
      this.achievementStars = achievementStars;
      this.firstTimeExperience = firstTimeExperience;
    }

    public override string ToString() {
      return
        $"LevelCompletedNormalData(commonData: {commonData}, achievementStars: {achievementStars}, firstTimeExperience: {firstTimeExperience})";
    }

    /// <summary>
    /// Fields are combined by multiplying by 397 and XOR-ing. commonData adds its default reference
    /// hash, since LevelCompletedCommonData defines no hashing of its own.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ (commonData != null ? commonData.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ achievementStars;
        hashCode = (hashCode * 397) ^ firstTimeExperience.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(LevelCompletedNormalData other) {
      // commonData is compared with the default Equals, so two instances are equal only when they
      // share the same LevelCompletedCommonData object and also have equal stars and flag.
      return commonData.Equals(other.commonData) && achievementStars == other.achievementStars && firstTimeExperience.Equals(other.firstTimeExperience);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is LevelCompletedNormalData && Equals((LevelCompletedNormalData) obj);
    }

    /// <summary>
    /// The static object.Equals returns true for two nulls and false when only one is null, and
    /// otherwise calls the virtual Equals(object).
    /// </summary>
    public static bool operator ==(LevelCompletedNormalData left, LevelCompletedNormalData right) => Equals(left, right);

    public static bool operator !=(LevelCompletedNormalData left, LevelCompletedNormalData right) => !Equals(left, right);
  }

  /// <summary>
  /// Adds an optional coin multiplier on top of the normal completion data.
  /// </summary>
  public class LevelCompletedFkrData : IEquatable<LevelCompletedFkrData> {
    public readonly LevelCompletedNormalData levelCompleteData;
    public readonly Option<float> coinMultiplier;

    public LevelCompletedFkrData(LevelCompletedNormalData levelCompleteData, Option<float> coinMultiplier) {
      this.levelCompleteData = levelCompleteData;
      this.coinMultiplier = coinMultiplier;
    }

    public override string ToString() {
      return $"LevelCompletedFkrData(levelCompleteData: {levelCompleteData}, coinMultiplier: {coinMultiplier})";
    }

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ (levelCompleteData != null ? levelCompleteData.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ coinMultiplier.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(LevelCompletedFkrData other) {
      // Equal only when the wrapped normal data is equal, which means sharing the same common
      // data, and the multipliers compare equal.
      return levelCompleteData.Equals(other.levelCompleteData) && coinMultiplier.Equals(other.coinMultiplier);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is LevelCompletedFkrData && Equals((LevelCompletedFkrData) obj);
    }

    public static bool operator ==(LevelCompletedFkrData left, LevelCompletedFkrData right) => Equals(left, right);

    public static bool operator !=(LevelCompletedFkrData left, LevelCompletedFkrData right) => !Equals(left, right);
  }

  /// <summary>
  /// Adds the race finish result on top of the FKR data.
  /// </summary>
  public class LevelCompletedRcData : IEquatable<LevelCompletedRcData> {
    public readonly LevelCompletedFkrData fkrData;
    public readonly FinishData finishPlace;

    public LevelCompletedRcData(LevelCompletedFkrData fkrData, FinishData finishPlace) {
      this.fkrData = fkrData;
      this.finishPlace = finishPlace;
    }

    public override string ToString() {
      return $"LevelCompletedRcData(fkrData: {fkrData}, finishPlace: {finishPlace})";
    }

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ (fkrData != null ? fkrData.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ finishPlace.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(LevelCompletedRcData other) {
      // finishPlace is a FinishData struct, compared by place and winner flag.
      return fkrData.Equals(other.fkrData) && finishPlace.Equals(other.finishPlace);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is LevelCompletedRcData && Equals((LevelCompletedRcData) obj);
    }

    public static bool operator ==(LevelCompletedRcData left, LevelCompletedRcData right) => Equals(left, right);

    public static bool operator !=(LevelCompletedRcData left, LevelCompletedRcData right) => !Equals(left, right);
  }

  /// <summary>
  /// Adds flip counts and a perfect-run flag; checkAchievement reads these and also the wrapped
  /// time and stars.
  /// </summary>
  public class LevelCompletedAdvancedData : IEquatable<LevelCompletedAdvancedData> {
    public readonly int backflips;
    public readonly int frontflips;
    public readonly bool perfectRun;
    public readonly LevelCompletedNormalData levelCompleteData;

    /// <summary>
    /// TIME drops the fraction of the run time before comparing, so 41.9 passes a limit of 41. STAR
    /// needs at least one star, and each flip type needs at least the given count; any other type
    /// throws.
    /// </summary>
    public bool checkAchievement(WorldBinding.Achievment achievement) {
      switch (achievement.type) {
        case WorldBinding.AchievementType.TIME:
          return (int) levelCompleteData.commonData.time <= achievement.value;
        case WorldBinding.AchievementType.STAR:
          return levelCompleteData.achievementStars > 0;
        case WorldBinding.AchievementType.BACKFLIPS:
          return backflips >= achievement.value;
        case WorldBinding.AchievementType.FRONTFLIPS:
          return frontflips >= achievement.value;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public LevelCompletedAdvancedData(int backflips, int frontflips, bool perfectRun, LevelCompletedNormalData levelCompleteData) {
      this.backflips = backflips;
      this.frontflips = frontflips;
      this.perfectRun = perfectRun;
      this.levelCompleteData = levelCompleteData;
    }

    public override string ToString() {
      return
        $"LevelCompletedAdvancedData(backflips: {backflips}, frontflips: {frontflips}, perfectRun: {perfectRun}, levelCompleteData: {levelCompleteData})";
    }

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ backflips;
        hashCode = (hashCode * 397) ^ frontflips;
        hashCode = (hashCode * 397) ^ perfectRun.GetHashCode();
        hashCode = (hashCode * 397) ^ (levelCompleteData != null ? levelCompleteData.GetHashCode() : 0);
        return hashCode;
      }
    }

    public bool Equals(LevelCompletedAdvancedData other) {
      return backflips == other.backflips && frontflips == other.frontflips && perfectRun.Equals(other.perfectRun) && levelCompleteData.Equals(other.levelCompleteData);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is LevelCompletedAdvancedData && Equals((LevelCompletedAdvancedData) obj);
    }

    public static bool operator ==(LevelCompletedAdvancedData left, LevelCompletedAdvancedData right) => Equals(left, right);

    public static bool operator !=(LevelCompletedAdvancedData left, LevelCompletedAdvancedData right) => !Equals(left, right);
  }
}

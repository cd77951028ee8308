/*
 * Tracks one world's saved progress and unlock state, keeping progress in player prefs keyed by
 * the binding's prefix or by level labels. The constructor reads the binding, builds the car skin
 * models, opens one play-count and best-time pref per level (plus achievement bits in advanced
 * mode) and derives unlock state from purchases, a permanent flag, the always-unlocked setting and
 * a stored end date. Completion calls save best times, report analytics, raise levelsCompleted on
 * a first win and push to an internal subject that recomputes totalStars, which gates advanced
 * cars.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.Linq;
using Assets.Code.Init;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Data.scenes;
using com.beltelor.TLPLib.Data.typeclasses;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Models {
  public class WorldModel {
    /// <summary>
    /// These are masks, not bit indexes: BitVector32's int indexer reads and writes the bits inside
    /// the mask, so 1, 2 and 4 select the three lowest bits, and a stored value of 5 means
    /// achievements one and three.
    /// </summary>
    const int ACHIEVEMENT_1_BIT = 1;
    const int ACHIEVEMENT_2_BIT = 2;
    const int ACHIEVEMENT_3_BIT = 4;

    /// <summary>The world selected before the player picks one: the first of the game's worlds, set when the game
    /// makes its world models (ModelsInitPart).</summary>
    public static WorldModel DEFAULT { get; set; }

    public readonly WorldBinding binding;
    public readonly NonEmpty<ImmutableArray<CarsSkinModel>> carsSkinModels;
    public readonly ImmutableArray<CarsSkinModel> carsSkinModelsWithoutDefaultCars;
    public bool isUnlocked { get; private set; }
    /// <summary>
    /// tempUnlockTime is measured on Time.time's clock, so this stays true until that game time
    /// passes.
    /// </summary>
    public bool isUnlockedTimed { get { return tempUnlockTime >= Time.time; } }
    public double tempUnlockTime { get; private set; }
    /// <summary>
    /// Holds the highest level number won; level numbers run one above level ids, as
    /// timesPlayed[levelNumber.value - 1] shows.
    /// </summary>
    public readonly IRxRef<int> levelsCompleted;
    public readonly Option<IAPState> purchaseInfoOpt;
    public readonly IOnLevelLoad[] onLoadCallbacks;
    readonly PrefVal<bool> permanentlyUnlocked;
    /// <summary>
    /// timesPlayed and bestTimes hold one pref per level and are indexed by level id.
    /// </summary>
    readonly List<PrefVal<uint>> timesPlayed = new List<PrefVal<uint>>();
    readonly List<PrefVal<float>> bestTimes = new List<PrefVal<float>>();
    readonly PrefVal<DateTime> unlockedEndDate;
    public string name { get { return binding.prefix; } }
    readonly bool isAdvanced;

    readonly Subject<Unit> anyLevelCompletedObs = new Subject<Unit>();
    readonly LORVARELAnalytics analytics;
    readonly IDisposableTracker tracker = new DisposableTracker();
    public override string ToString() { return string.Format("World[{0}]", name); }

    /// <summary>
    /// Filled only when binding.advancedMode is set, so it is empty otherwise;
    /// getCompletedAchievements reads it only in advanced mode.
    /// </summary>
    readonly List<PrefVal<int>> achievements = new List<PrefVal<int>>(); // advanced session only
    public readonly RxRef<int> totalStars = new RxRef<int>(0);

    public WorldModel(
      Option<IAPStateProvider> iapStateOpt, WorldBinding binding, LORVARELAnalytics analytics, 
      CarsSkinModel.Factory createModel
    ) {
      // The binding is initialised before its cars, level count and labels are read below.
      binding.init();
      this.analytics = analytics;
      carsSkinModels =
        binding.cars.map(c => createModel(c)).ToImmutableArray();
      // Skips the first unlockedCarCount models: with five cars and an unlocked count of two, only
      // indexes 2, 3 and 4 remain.
      carsSkinModelsWithoutDefaultCars =
        carsSkinModels.a.Where((a, idx) => idx >= binding.unlockedCarCount).ToImmutableArray();
      onLoadCallbacks = binding.GetComponents<IOnLevelLoad>();
      this.binding = binding;
      isAdvanced = binding.advancedMode;

      levelsCompleted = PrefVal.player.integer("completed|" + binding.prefix, 0);
      permanentlyUnlocked = PrefVal.player.boolean("permanent|" + binding.prefix, false);
      // The default date lies in the past, so refreshTimed computes negative seconds and Math.Max
      // leaves tempUnlockTime at 0.
      unlockedEndDate = PrefVal.player.dateTime("time|" + binding.prefix, new DateTime(2000, 1, 1));

      for (int i = 0; i < binding.numberOfLevels; i++) {
        var label = getLevelLabel((LevelNumber) new LevelId(i));
        timesPlayed.Add(PrefVal.player.uinteger("times|" + label, 0));
        // A best time of -1 means no winning run has been recorded; trySaveNewRecord treats any
        // negative value that way.
        bestTimes.Add(PrefVal.player.flt("best-time|" + label, -1));
        if (isAdvanced) {
          achievements.Add(PrefVal.player.integer("achievments|" + label, 0));
        }
      }

      // Nothing here sets isUnlocked back to false after this point; every later path only sets it
      // true.
      isUnlocked = false;
      purchaseInfoOpt = iapStateOpt.map(
        a => a.getState(binding.iapData)
      );
      foreach (var purchaseInfo in purchaseInfoOpt) {
        purchaseInfo.isPurchased.subscribe(
          tracker,
          purchased => {
            // A purchase state that holds a value counts as bought and unlocks the world for this
            // session.
            var skinWasPurchased = purchased.isSome;
            if (skinWasPurchased) {
              unlockTemporary();
            }
          }
        );
      }

      // unlockPermanently stores this flag, and the subscription then unlocks the world in memory
      // as well.
      permanentlyUnlocked.subscribe(tracker, unlocked => { if (unlocked) unlockTemporary(); });
      if (binding.alwaysUnlocked) unlockTemporary();
      // Turns the stored end date into a game-clock deadline for isUnlockedTimed.
      refreshTimed();

      // totalStars
      refreshStars();
      // Stars are recomputed after each won level, since only wins push to this subject.
      anyLevelCompletedObs.subscribe(tracker, _ => refreshStars());
    }

    /// <summary>
    /// The returned Ref converts the stored unsigned value to a PlayerAdvantage on read and back to
    /// its value on write.
    /// </summary>
    public Ref<LevelDifficulty.PlayerAdvantage> playerAdvantage(LevelId levelId) {
      return Ref.map(
        // levelId has to be in this format due to backwards compatibility :/
        PrefVal.player.uinteger(
          string.Format("player-advantage|{0}", Str.s(binding.getLevelLabel((LevelNumber) levelId))), 0
        ),
        val => new LevelDifficulty.PlayerAdvantage(val),
        advantage => advantage.value
      );
    }

    static int one(bool val) { return val ? 1 : 0; }

    /// <summary>
    /// Each level gives up to four stars: one for being completed and one per achievement bit. With
    /// three levels where the first is completed with achievement one, the second only completed
    /// and the third untouched, the total is 2 + 1 + 0 = 3.
    /// </summary>
    void refreshStars() {
      var result = 0;

      for (var i = 0; i < binding.numberOfLevels; i++) {
        result += getCompletedAchievements(new LevelId(i))
          .mapVal(t => one(t._1) + one(t._2) + one(t._3) + one(t._4));
      }

      totalStars.value = result;
    }

    /// <summary>
    /// Only sets the in-memory flag; unlockPermanently is the path that writes a pref.
    /// </summary>
    public void unlockTemporary() {
      isUnlocked = true;
    }

    public void unlockPermanently() {
      permanentlyUnlocked.value = true;
      permanentlyUnlocked.save();
    }

    public void levelStarted(LevelId level) {
      // Indexed by level id, so the id must be below binding.numberOfLevels.
      var times = timesPlayed[level.value];
      times.value++;

      // Debug achievements
      if (isAdvanced && Log.d.isDebug()) {
        var achievements = binding.getAchievements(level);
        Log.d.debug(string.Format("Achievements for level {0}: {1}", level, achievements));
      }
    }

    /// <summary>
    /// Returns none on a loss, but still calls levelCompleted, so analytics sees every finish. On a
    /// win the completion star is always GOT_NOW, and each achievement star state comes from
    /// comparing what was stored with what this run earned.
    /// </summary>
    public Option<AdvancedLevelResult> advancedLevelCompleted(
      LevelNumber levelNumber, LevelCompletedAdvancedData advancedData
    ) {
      var commonData = advancedData.levelCompleteData.commonData;
      var result = F.none<AdvancedLevelResult>();
      if (commonData.state.isWon()) {
        var hasBestTime = trySaveNewRecord(levelNumber, commonData);
        var levelId = (LevelId) levelNumber;

        // achievements - When achievement is completed save it to the model (PrefVal)
        var achievementVal = achievements[levelId.value];
        var levelAchievements = binding.getAchievements(levelId);

        var bits = new BitVector32(achievementVal.value);
        var oldAchievements1 = bits[ACHIEVEMENT_1_BIT];
        var oldAchievements2 = bits[ACHIEVEMENT_2_BIT];
        var oldAchievements3 = bits[ACHIEVEMENT_3_BIT];

        var newAchievements1 = advancedData.checkAchievement(levelAchievements.achievement1);
        var newAchievements2 = advancedData.checkAchievement(levelAchievements.achievement2);
        var newAchievements3 = advancedData.perfectRun;

        // OR-ing with the stored bits keeps earned achievements: a stored 1 plus achievement two
        // in this run gives 3.
        bits[ACHIEVEMENT_1_BIT] = oldAchievements1 || newAchievements1;
        bits[ACHIEVEMENT_2_BIT] = oldAchievements2 || newAchievements2;
        bits[ACHIEVEMENT_3_BIT] = oldAchievements3 || newAchievements3;
        achievementVal.value = bits.Data;

        result = new AdvancedLevelResult(
          AdvancedLevelResult.StarState.GOT_NOW,
          AdvancedLevelResult.calcStarState(oldAchievements1, newAchievements1),
          AdvancedLevelResult.calcStarState(oldAchievements2, newAchievements2),
          AdvancedLevelResult.calcStarState(oldAchievements3, newAchievements3),
          hasBestTime
        ).some();
      }

      levelCompleted(levelNumber, advancedData.levelCompleteData);
      return result;
    }

    public void normalLevelCompleted(
      LevelNumber levelNumber, LevelCompletedNormalData levelCompleteData
    ) {
      trySaveNewRecord(levelNumber, levelCompleteData.commonData);
      levelCompleted(levelNumber, levelCompleteData);
    }

    void levelCompleted(LevelNumber levelNumber, LevelCompletedNormalData data) {
      var commonData = data.commonData;
      // A win counts as new only past the stored count: with levelsCompleted at 3, winning level 4
      // is new and reports the play count of id 3, while replaying level 2 reports none.
      var isNewLevel = commonData.state.isWon() && levelNumber.value > levelsCompleted.value;
      analytics.report(
        new AE_LevelFinished(
          getLevelLabel(levelNumber), commonData.state.isWon(), commonData.averageFPS,
          !isNewLevel
            ? Option<uint>.None
            : timesPlayed[levelNumber.value - 1].value.some()
        )
      );

      if (commonData.state.isWon()) {
        if (isNewLevel) levelsCompleted.value = levelNumber.value;
        // Wakes the subscription that recomputes totalStars.
        anyLevelCompletedObs.push(F.unit);
      }
    }

    /// <summary>
    /// Losses never save. A lower time replaces the record, as does any time when none exists: with
    /// a best of 42.5, a 40 run saves and returns true and a 45 run returns false.
    /// </summary>
    public bool trySaveNewRecord(LevelNumber levelNumber, LevelCompletedCommonData commonData) {
      var result = false;

      // save best time by using PrefVal
      if (commonData.state.isWon()) {
        var levelId = (LevelId) levelNumber;
        var bestTime = bestTimes[levelId.value];
        if (bestTime.value < 0 || commonData.time < bestTime.value) {
          bestTime.value = commonData.time;
          result = true;
        }
      }

      return result;
    }

    public Tpl<bool, bool, bool, bool> getCompletedAchievements(LevelId levelId) {
      // Level id 2 counts as completed once levelsCompleted reaches 3.
      var completed = levelId.value + 1 <= levelsCompleted.value;
      var ach1 = false;
      var ach2 = false;
      var ach3 = false;

      if (isAdvanced) {
        var val = achievements[levelId.value];
        var bits = new BitVector32(val.value);
        ach1 = bits[ACHIEVEMENT_1_BIT];
        ach2 = bits[ACHIEVEMENT_2_BIT];
        ach3 = bits[ACHIEVEMENT_3_BIT];
      }

      return F.t(completed, ach1, ach2, ach3);
    }

    public bool canPlayLevel(LevelId levelId) {
      // The first level and the one right after the last win are open: with levelsCompleted at 2,
      // ids 0, 1 and 2 are playable.
      return levelId.value <= levelsCompleted.value;
    }

    public string getLevelLabel(LevelNumber levelNumber) {
      return (string) binding.getLevelLabel(levelNumber);
    }

    /// <summary>
    /// When the binding has block level data, the Right side lists the world data scene plus one
    /// scene path and offset per block of this level; otherwise the Left side names the scene by
    /// the level label.
    /// </summary>
    public Either<SceneName, BlockLevelData> getLevelLoadData(LevelId levelId) {
      return binding.levelsFromBlocks.value
                    .map(levels => new BlockLevelData(
                           (string) levels.worldDataScene.scenePath, levels.levels[levelId.value].blocks
                                                               .Select(block => new BlockLevelData.BlockLevelPart(
                                                                         block.scene.scenePath, block.offset
                                                                       )
                                                                 )
                                                               .ToArray(),
                           levels.supportsEnemyBikers
                         )
                    )
                    .toRight(() => new SceneName((string) binding.getLevelLabel((LevelNumber) levelId)));
    }

    public void unlockTimed(double seconds) {
      // Can only extend the deadline: with a deadline of 100, Time.time at 50 and 30 seconds,
      // Math.Max keeps 100.
      tempUnlockTime = Math.Max(tempUnlockTime, Time.time + seconds);
    }

    /// <summary>
    /// The stored end date only moves later; the remaining wall-clock time is then added to
    /// Time.time as the new deadline.
    /// </summary>
    public void unlockTimed(DateTime date) {
      var currentPermanentTime = unlockedEndDate.value;
      if (currentPermanentTime < date) unlockedEndDate.value = date;
      refreshTimed();
    }

    void refreshTimed() {
      // Once the date has passed the seconds are negative, so the current deadline stays.
      unlockTimed(unlockedEndDate.value.Subtract(DateTime.Now).TotalSeconds);
    }

    public bool isCarUnlocked(Cars.AdvancedCarBinding car) {
      return totalStars.value >= car.unlockStars;
    }

    public float bestTime(LevelId levelId) {
      // Returns -1 when the level has no winning run recorded.
      return bestTimes[levelId.value].value;
    }

    /// <summary>
    /// levelData is hashed and compared by array reference, so two instances are equal only when
    /// they share the same array.
    /// </summary>
    public class BlockLevelData : IEquatable<BlockLevelData> {
      public readonly string worldDataScenePath;
      public readonly BlockLevelPart[] levelData;
      public readonly bool supportsEnemyBikers;

      public BlockLevelData(
        string worldDataScenePath, BlockLevelPart[] levelData, bool supportsEnemyBikers
      ) {
        this.worldDataScenePath = worldDataScenePath;
        this.levelData = levelData;
        this.supportsEnemyBikers = supportsEnemyBikers;
      }

      public override string ToString() {
        return
          $"BlockLevelData(worldDataScenePath: {worldDataScenePath}, levelData: {levelData}, supportsEnemyBikers: {supportsEnemyBikers})";
      }

      public override int GetHashCode() {
        unchecked {
          var hashCode = (worldDataScenePath != null ? worldDataScenePath.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ (levelData != null ? levelData.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ supportsEnemyBikers.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(BlockLevelData other) {
        return string.Equals(worldDataScenePath, other.worldDataScenePath)
            && levelData.Equals(other.levelData)
            && supportsEnemyBikers.Equals(other.supportsEnemyBikers);
      }

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        return obj is BlockLevelData && Equals((BlockLevelData) obj);
      }

      public static bool operator ==(BlockLevelData left, BlockLevelData right) {
        // The static object.Equals handles null on either side before calling the overridden
        // Equals.
        return Equals(left, right);
      }

      public static bool operator !=(BlockLevelData left, BlockLevelData right) {
        return !Equals(left, right);
      }

      public struct BlockLevelPart : IEquatable<BlockLevelPart> {
        public readonly ScenePath scenePath;
        public readonly Vector2 offset;

        public BlockLevelPart(ScenePath scenePath, Vector2 offset) {
          this.scenePath = scenePath;
          this.offset = offset;
        }

        public override string ToString() {
          return $"BlockLevelPart(scenePath: {(string) scenePath}, offset: {offset})";
        }

        public override int GetHashCode() {
          // unchecked lets the multiply by 397 wrap on overflow instead of throwing in a checked
          // build.
          unchecked { return (scenePath.GetHashCode() * 397) ^ offset.GetHashCode(); }
        }

        public bool Equals(BlockLevelPart other) {
          return scenePath.Equals(other.scenePath) && offset.Equals(other.offset);
        }

        public override bool Equals(object obj) {
          if (ReferenceEquals(null, obj)) return false;
          return obj is BlockLevelPart && Equals((BlockLevelPart) obj);
        }

        public static bool operator ==(BlockLevelPart left, BlockLevelPart right) {
          return left.Equals(right);
        }

        public static bool operator !=(BlockLevelPart left, BlockLevelPart right) {
          return !left.Equals(right);
        }
      }
    }
  }
}

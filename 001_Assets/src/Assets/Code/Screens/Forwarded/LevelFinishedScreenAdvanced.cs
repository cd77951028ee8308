/*
 * Shows the end of a level with three regular stars, a special star, three achievements, the run
 * and best times and a new record badge. createScreen builds an Init that only needs the event
 * stream, world and ads. The three-argument prepareForShowing fills the views. It then schedules
 * star animations in increasing slots through the shared starDelay counter, then the record badge,
 * then the interstitial and buttons. A lost level shows the buttons at once.
 */
using System;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;
using ScreenEvent = Assets.Code.Screens.Events.ScreenEvent;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using DG.Tweening;using com.beltelor.LORVARELGame.Analytics;
using Assets.Code.Screens.Events;
using Assets.Code.Cars.Customizable;
using Assets.Code.GameType;

namespace Assets.Code.Screens.Forwarded
{
  public class LevelFinishedScreenAdvanced : LevelFinishedScreenNormal
  {
      #region Inspector variables

      [SerializeField]
      StarWithParticlesBinding star1;
      [SerializeField]
      StarWithParticlesBinding star2;
      [SerializeField]
      StarWithParticlesBinding star3;
      [SerializeField]
      StarWithParticlesBinding specialStar;

      [SerializeField]
      AchievementInfoEndLevelBinding achievement1;
      [SerializeField]
      AchievementInfoEndLevelBinding achievement2;
      [SerializeField]
      AchievementInfoEndLevelBinding achievement3;

      [SerializeField]
      Text timeText;
      [SerializeField]
      Text bestTime;
      [SerializeField]
      Text levelLabel;
      [SerializeField]
      Text levelFailed;

      [SerializeField]
      Image newRecord;

      #endregion

      public override LevelFinishedScreenNormal.Init createScreen(
        com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config,
        GameConfigCommon commonConfig, LORVARELAnalytics analytics, Option<GameCoinsModel> coinsModelOpt,
        Option<SoundInfo> watchAdToGetMoreCoinsSound, RewardedAds ads, CarMaterialFactory carMaterialFactory,
        Option<CurrencyModule> currencyModuleOpt
      ) => new Init(this, eventStream, world, ads);

     public class Init : LevelFinishedScreenNormal.Init
     {
       /// <summary>
       /// All three values are seconds passed to ASync.WithDelay and the record tween.
       /// </summary>
       const float DELAY_BETWEEN_STARS = 0.4f;
       const float DELAY_AFTER_LAST_STAR = 1.5f;
       const float NEW_RECORD_DELAY = 1f;

       readonly LevelFinishedScreenAdvanced backing;
       readonly WorldModel world;
       readonly Sequence newRecordTween;
       /// <summary>
       /// Next animation slot; reset to 1 per result, and each slot waits DELAY_BETWEEN_STARS
       /// longer than the previous one.
       /// </summary>
       int starDelay;

        public Init(LevelFinishedScreenAdvanced backing,
                com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, WorldModel world, RewardedAds ads)
            : base(backing, eventStream, ads)
        {
            this.backing = backing;
            this.world = world;

            backing.achievement3.text.text = "Perfect Run";

            var newRecord = backing.newRecord;

            // Paused and kept alive so Restart can replay it each time a new record is shown.
            this.newRecordTween = DOTween.Sequence().Pause().SetAutoKill(false);
            newRecordTween.AppendCallback(() => newRecord.gameObject.SetActive(true));
            // Scale from 5 to 1 and fade from transparent to opaque both start at time 0 and last
            // 0.4 s.
            newRecordTween.Insert(0,
                newRecord.transform.DOScale(1, DELAY_BETWEEN_STARS)
                .ChangeStartValue(Vector3.one * 5).SetEase(Ease.InQuint));
            newRecordTween.Insert(0,
                newRecord.DOFade(1, DELAY_BETWEEN_STARS)
                .ChangeStartValue(new Color(0, 0, 0, 0)).SetEase(Ease.Linear));
        }

        /// <summary>
        /// Overload, not override: it calls the two-argument base first and then adds the advanced
        /// views.
        /// </summary>
        public void prepareForShowing(LevelId levelId, LevelCompletedAdvancedData data, Option<AdvancedLevelResult> advancedResult)
        {
            base.prepareForShowing(levelId, data.levelCompleteData);
            var commonData = data.levelCompleteData.commonData;
            // The Option loop runs only when a result is present; otherwise stars and achievements
            // keep their previous state.
            foreach (var result in advancedResult)
            {
                // Example: star1 and star3 GOT_NOW animate at 0.4 s and 0.8 s, the record appears
                // at 3*0.4+1 = 2.2 s, and a won level shows the buttons at 4*0.4+1.5 = 3.1 s.
                starDelay = 1;

                doStarStuff(result.star1, backing.star1);
                doStarStuff(result.star2, backing.star2);
                doStarStuff(result.star3, backing.star3);
                doStarStuff(result.specialStar, backing.specialStar);

                // This local shadows the world field and holds the achievements defined for this
                // level.
                var world = this.world.binding.getAchievements(levelId);
                backing.achievement1.text.text = world.achievement1.description();
                backing.achievement2.text.text = world.achievement2.description();

                // Achievement 1 follows star2, achievement 2 follows star3, and the "Perfect Run"
                // row follows the special star.
                setCheckmarks(backing.achievement1, result.star2);
                setCheckmarks(backing.achievement2, result.star3);
                setCheckmarks(backing.achievement3, result.specialStar);

                backing.achievement1.setIconAchievement(world.achievement1.type);
                backing.achievement2.setIconAchievement(world.achievement2.type);
                backing.achievement3.setIconPerfect();

                backing.timeText.text = timeFormat(commonData.time, true);
                backing.bestTime.text = "BEST " + timeFormat(this.world.bestTime(levelId), true);

                backing.newRecord.gameObject.SetActive(false);
                if (result.newRecord)
                {
                    // The delay uses the slot after the last new star, and the increment pushes
                    // the buttons one slot further back.
                    ASync.WithDelay(starDelay * DELAY_BETWEEN_STARS + NEW_RECORD_DELAY, () => newRecordTween.Restart(true));
                    starDelay++;
                }
            }
            var number = (LevelNumber)levelId;
            backing.levelLabel.text = string.Format("Level {0}", number.value);
            backing.levelFailed.text = string.Format("Level {0} Failed", number.value);
            // A lost level skips the star timing and shows the interstitial and buttons
            // immediately.
            if (commonData.state.isWon())
                ASync.WithDelay(starDelay * DELAY_BETWEEN_STARS + DELAY_AFTER_LAST_STAR, () => showInterstitialAndButtonsAndRateUs());
            else
            {
                showInterstitialAndButtonsAndRateUs();
            }
        }

        /// <summary>
        /// GOT_NOW shows the fresh check and GOT_BEFORE the earlier one; any other state hides
        /// both.
        /// </summary>
        static void setCheckmarks(AchievementInfoEndLevelBinding view, AdvancedLevelResult.StarState starState)
        {
            view.checkActive.SetActive(starState == AdvancedLevelResult.StarState.GOT_NOW);
            view.checkGotPreviously.SetActive(starState == AdvancedLevelResult.StarState.GOT_BEFORE);
        }

        /// <summary>
        /// Rounds to tenths of a second, e.g. 83.46 gives 835, shown as "1:23.5", or "1:23" without
        /// the fraction; minutes are not padded.
        /// </summary>
        public static string timeFormat(float floatTime, bool milliseconds)
        {
            int time = Mathf.RoundToInt(floatTime*10);
            var ms = milliseconds ? String.Format(".{0:D1}", time%10) : "";
            return String.Format("{0}:{1:D2}{2}", time / 10 / 60, time / 10 % 60, ms);
        }

        protected override ScreenEvent onHomeClicked => ScreenEventHomeClicked.instance;

        private void doStarStuff(AdvancedLevelResult.StarState starState, StarWithParticlesBinding go)
        {
            // Stars earned before appear at once; a star earned now starts hidden and animates in
            // its own slot, taking the next slot number.
            go.setActive(starState == AdvancedLevelResult.StarState.GOT_BEFORE);
            if (starState == AdvancedLevelResult.StarState.GOT_NOW)
            {
                ASync.WithDelay(starDelay++ * DELAY_BETWEEN_STARS, go.animate);
            }
        }
     }
    }
}

using System;
using System.Collections;
using AdvancedInspector;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Forwarded;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

// @formatter:off
namespace Assets.Code.Screens.PlayUI {
  public class AdvancedPlayUI : PlayUI {
    [SerializeField] float headHitSoundDelay;
    [SerializeField] float tiltIndicatorMaxOffset;
    [SerializeField, NotNull] GameObject tiltControlsParent;
    [SerializeField, NotNull] GameObject keyControlsParent;
    [SerializeField, NotNull] GameObject perfectRun;
    [SerializeField, NotNull] RectTransform tiltIndicator;
    [SerializeField, NotNull] BackflipEffectBinding headCrashAnim;
    [SerializeField, NotNull] BackflipEffectBinding starFoundAnim;
    [SerializeField, NotNull] Text timer;

    [SerializeField, NotNull] UIDownUp leftButton;
    [SerializeField, NotNull] UIDownUp rightButton;

    [SerializeField, NotNull] UIDownUp leftButton2;
    [SerializeField, NotNull] UIDownUp rightButton2;

    [SerializeField, NotNull] SmallStarBinding[] stars;

    [SerializeField, NotNull] AchievementInfoBinding achievement1;
    [SerializeField, NotNull] AchievementInfoBinding achievement2;

    [SerializeField, NotNull] SoundInfo headHitFirst;
    [SerializeField, NotNull] SoundInfo starCollectSound;
    [SerializeField] SoundInfoOption headHitOther;

#pragma warning disable 649
    [SerializeField, DontAllowSceneObject] DualButtonOption tiltPrefab;
#pragma warning restore 649

    [SerializeField, NotNull]
    private StandardPlayUI.PausePanelBindingPrefab _pausePanel;

    [SerializeField]
    private Image[] goControllerImages;

    public class Init : PlayUI.Init {
      readonly AdvancedPlayUI backing;
      readonly PlayScreen.Init.LevelInit playScreen;
      readonly AdvancedCar car;
      readonly WorldBinding.LevelAchievments achievements;
      readonly IRxRef<bool> tiltActive;

      bool levelCompleted;
      bool useAccelerometer;
      float levelTime;

      void refreshAchievements() {
        refreshAchievement(achievements.achievement1, backing.stars[1], backing.achievement1);
        refreshAchievement(achievements.achievement2, backing.stars[2], backing.achievement2);
      }

      void refreshAchievement(
        WorldBinding.Achievment achievement, SmallStarBinding star, AchievementInfoBinding view
      ) {
        var achieved = false;
        var text = "";

        switch (achievement.type) {
          case WorldBinding.AchievementType.TIME:
            if (levelCompleted) achieved = (int) levelTime <= achievement.value;
            text = LevelFinishedScreenAdvanced.Init.timeFormat(achievement.value);
            break;
          case WorldBinding.AchievementType.STAR:
            achieved = playScreen.achievementStars.value >= 1;
            break;
          case WorldBinding.AchievementType.BACKFLIPS:
            achieved = car.backflips.value >= achievement.value;
            text = $"{car.backflips.value}/{achievement.value}";
            break;
          case WorldBinding.AchievementType.FRONTFLIPS:
            achieved = car.frontflips.value >= achievement.value;
            text = $"{car.frontflips.value}/{achievement.value}";
            break;
          default: throw new ArgumentOutOfRangeException();
        }

        view.text.text = text;
        view.setIconAchievement(achievement.type);
        view.text.enabled = !achieved;
        view.checkActive.SetActive(achieved);
        star.setActive(achieved);
      }

      public override void completedLevel(float time) {
        levelCompleted = true;
        levelTime = time;
        backing.stars[0].setActive(true);
        refreshAchievements();
      }

      IEnumerator ticker() {
        while (true) {
          backing.timer.text =
            LevelFinishedScreenAdvanced.Init.timeFormat(playScreen.levelPlayTime.value, true);
          yield return null;
        }
      }

      void setAccelerometer(bool val) {
        useAccelerometer = val;
        backing.tiltControlsParent.SetActive(val);
        backing.keyControlsParent.SetActive(!val);
        tiltActive.value = !val;
      }

      void setTilt(float tilt) {
        var pos = backing.tiltIndicator.anchoredPosition;
        pos.x = Mathf.Lerp(pos.x, -tilt * backing.tiltIndicatorMaxOffset, Time.deltaTime * 7f);
        backing.tiltIndicator.anchoredPosition = pos;
      }
    }
  }
}

/*
 * Builds the play-screen HUD for the advanced car mode and turns touch buttons, controller actions
 * and tilt into the car's input. The nested Init class does all the wiring in its constructor.
 * Each frame it reads the gas, brake and tilt controls, stores the result as the CarInput and
 * eases the tilt indicator. It also subscribes to the car's flip, head-hit and perfect-run streams
 * and to collected achievement stars, and redraws the two achievement rows and their stars.
 * completedLevel records the finish time so the time achievement can be judged.
 */
using System;
using System.Collections;
using AdvancedInspector;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Forwarded;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

// @formatter:off
namespace Assets.Code.Screens.PlayUI {
  public class AdvancedPlayUI : PlayUI {
    /// <summary>
    /// Delay passed to ASync.WithDelay between the head-crash animation, which starts at once, and
    /// its sound.
    /// </summary>
    [SerializeField] float headHitSoundDelay;
    /// <summary>
    /// Horizontal anchored distance the tilt indicator eases toward at full tilt of 1 or -1.
    /// </summary>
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

    /// <summary>
    /// Index 0 lights on level completion, and 1 and 2 mirror the two achievements, so at least
    /// three entries are needed.
    /// </summary>
    [SerializeField, NotNull] SmallStarBinding[] stars;

    [SerializeField, NotNull] AchievementInfoBinding achievement1;
    [SerializeField, NotNull] AchievementInfoBinding achievement2;

    [SerializeField, NotNull] SoundInfo headHitFirst;
    [SerializeField, NotNull] SoundInfo starCollectSound;
    /// <summary>
    /// Optional sound for the second and later head hits; when unset, headHitFirst is reused.
    /// </summary>
    [SerializeField] SoundInfoOption headHitOther;

#pragma warning disable 649
    /// <summary>
    /// Handed to createTilt, which may or may not yield a tilt control; with none, the tilt value
    /// is 0.
    /// </summary>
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

      public Init(
        AdvancedPlayUI backing, PlayScreen.Init.LevelInit playScreen, AdvancedCar car,
        WorldBinding.LevelAchievments achievements, UnityOptionGraphicStyle graphicStyleOpt,
        IRxVal<ButtonState> goEnabled, IRxVal<ButtonState> tiltEnabled, IRxVal<ButtonState> actionsEnabled
      ) : base(
        backing, car, graphicStyleOpt, backing._pausePanel.prefab.clone(parent: backing.transform), actionsEnabled
      ) {
        this.backing = backing;
        this.playScreen = playScreen;
        this.car = car;
        this.achievements = achievements;
        // Starts true, and setAccelerometer(false) keeps it true, so the key tilt controls are
        // shown and active by default.
        tiltActive = RxRef.a(true);
        setAccelerometer(false);

        // Pause check shared by every control, so no input registers while the game is not in the
        // PLAYING state.
        bool playing() => _pauseState.value == PauseState.PLAYING;
        var gas = new PlayUIButton(
          backing, new[] { backing.rightButton.gameObject, backing.rightButton2.gameObject },
          new[] { InputController.playerActions.a, InputController.playerActions.rightTrigger },
          isActive: () => playing() && goEnabled.value.isEnabled()
        );
        var brake = new PlayUIButton(
          backing, new[] { backing.leftButton.gameObject, backing.leftButton2.gameObject },
          new[] { InputController.playerActions.x, InputController.playerActions.leftTrigger },
          isActive: () => playing() && goEnabled.value.isEnabled()
        );
        // Controller glyphs for gas and brake show only while go is enabled and a controller is
        // connected.
        ControllerUIHelpers.enableImages(backing.gameObject, goEnabled, backing.goControllerImages);
        var tilt = createTilt(
          backing, backing.tiltPrefab, tiltEnabled,
          () => playing() && tiltActive.value && tiltEnabled.value.isEnabled(), backing.keyControlsParent.transform
        );
        tracker.track(ASync.EveryFrame(backing, () => {
          var tiltValue = tilt.fold(0f, t => t.outputRx.value);
          // Gas wins over brake: with both held, the mode is AccelerateForward, and with neither
          // held it is Nothing.
          _carInput = new CarInput(
            gas.isDown ? BaseCar.DriveMode.AccelerateForward
              : brake.isDown ? BaseCar.DriveMode.AccelerateBackward
              : BaseCar.DriveMode.Nothing,
            tiltValue
          );
          setTilt(tiltValue);
          return true;
        }));
        // Endless coroutine on backing that refreshes the timer text every frame.
        backing.StartCoroutine(ticker());

        // Stars start hidden; refreshAchievements then lights 1 and 2 if their goals already hold,
        // and completedLevel lights 0.
        foreach (var star in backing.stars) star.setActive(false);
        refreshAchievements();
        car.backflips.subscribe(backing.gameObject, _ => refreshAchievements());
        car.frontflips.subscribe(backing.gameObject, _ => refreshAchievements());
        playScreen.achievementStars.subscribe(backing.gameObject, found => {
          // A value of 0 means no star is held yet, so no effect plays for it.
          if (found == 0) return;
          backing.starFoundAnim.runAnimations();
          backing.starCollectSound.play();
          refreshAchievements();
        });
        car.perfectRun.subscribe(backing.gameObject, backing.perfectRun.SetActive);

        // Closure counter, so only the very first hit of this Init picks headHitFirst.
        var headHits = 0;
        car.headHit.subscribe(backing.gameObject, _ => {
          backing.headCrashAnim.runAnimations();
          var sound = headHits++ == 0 ? backing.headHitFirst : backing.headHitOther.value.getOrElse(backing.headHitFirst);
          ASync.WithDelay(backing.headHitSoundDelay, () => sound.play(), backing);
        });
      }

      void refreshAchievements() {
        refreshAchievement(achievements.achievement1, backing.stars[1], backing.achievement1);
        refreshAchievement(achievements.achievement2, backing.stars[2], backing.achievement2);
      }

      void refreshAchievement(
        WorldBinding.Achievment achievement, SmallStarBinding star, AchievementInfoBinding view
      ) {
        // Any type that sets no text, such as STAR, leaves the label empty.
        var achieved = false;
        var text = "";

        switch (achievement.type) {
          case WorldBinding.AchievementType.TIME:
            // Only judged once the level is done; the time is truncated, so 59.9 seconds meets a
            // target of 59.
            if (levelCompleted) achieved = (int) levelTime <= achievement.value;
            text = LevelFinishedScreenAdvanced.Init.timeFormat(achievement.value, false);
            break;
          case WorldBinding.AchievementType.STAR:
            achieved = playScreen.achievementStars.value >= 1;
            break;
          case WorldBinding.AchievementType.BACKFLIPS:
            achieved = car.backflips.value >= achievement.value;
            // Shows progress such as "2/3" for two backflips out of three.
            text = $"{car.backflips.value}/{achievement.value}";
            break;
          case WorldBinding.AchievementType.FRONTFLIPS:
            achieved = car.frontflips.value >= achievement.value;
            text = $"{car.frontflips.value}/{achievement.value}";
            break;
          // An achievement type outside the four handled cases throws here.
          default: throw new ArgumentOutOfRangeException();
        }

        view.text.text = text;
        view.setIconAchievement(achievement.type);
        // Once achieved, the progress text is hidden and the check mark shown instead.
        view.text.enabled = !achieved;
        view.checkActive.SetActive(achieved);
        star.setActive(achieved);
      }

      public override void completedLevel(float time) {
        levelCompleted = true;
        levelTime = time;
        // The first star marks completion; the refresh then re-judges the TIME achievement with
        // the stored time.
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
        // Eases toward -tilt × maxOffset; with a max offset of 100 at 60 fps the factor is about
        // 0.117, so a full tilt moves x from 0 to about -11.7 on the first frame, and Mathf.Lerp
        // clamps the factor at 1 on long frames.
        pos.x = Mathf.Lerp(pos.x, -tilt * backing.tiltIndicatorMaxOffset, Time.deltaTime * 7f);
        backing.tiltIndicator.anchoredPosition = pos;
      }
    }
  }
}

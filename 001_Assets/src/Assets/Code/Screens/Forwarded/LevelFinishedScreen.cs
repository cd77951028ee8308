/*
 * Drives a level-end screen with a counting time label, animated stars and a background tween. The
 * MonoBehaviour's Update raises onUpdate, which Init subscribes to so it can advance its
 * LinearTweenData counters once per frame. Init offers Future-returning steps (background in and
 * out, stars, time counter) that subclasses chain into workflow. prepareForShowing resets every
 * view before those steps run, and the back button is disabled.
 */
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using Assets.Code.Ads.GreedyGame;
using com.beltelor.TLPLib.Functional;
using ScreenEvent = Assets.Code.Screens.Events.ScreenEvent;
using com.beltelor.TLPLib.Extensions;
using Assets.Code.Ads;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using UnityEngine.UI;
using Assets.Code.Cars.Customizable;
using DG.Tweening;
using Assets.Code.GameType;
using com.beltelor.LORVARELGame.Analytics;
using Assets.Code.Screens.Events;
using JetBrains.Annotations;

namespace Assets.Code.Screens.Forwarded
{
  public abstract class LevelFinishedScreen : LevelFinishedScreenNormal, IMB_Update
  {
    #region Inspector variables

    [SerializeField] [NotNull]
    Text timeText;
    [SerializeField] [NotNull]
    GameObject starsGO;
    [SerializeField] [NotNull]
    DOTweenAnimation backgroundDoTween;
    [SerializeField] [NotNull]
    DOTweenAnimation[] stars;
    [SerializeField] [NotNull]
    ParticleSystem[] starsParticles;
    [SerializeField] [NotNull]
    Text failedText;
    [SerializeField] [NotNull]
    Text completeText;
    [SerializeField] [NotNull]
    Text levelNumber;

    #endregion

    /// <summary>
    /// Each Init constructor subscribes its counter stepping here, so the counters advance only
    /// while this component receives Update calls.
    /// </summary>
    event Action onUpdate;

    public void Update()
    {
      onUpdate?.Invoke();
    }
    #region Inner classes
    /// <summary>
    /// Moves an int ref toward its target one unit at a time, spacing the steps evenly over the
    /// given duration, and reports when it has arrived.
    /// </summary>
    public class LinearTweenData
    {
      readonly int target;
      readonly float rate;

      readonly IRxRef<int> currentValue;
      readonly Option<Action> done;
      float delta;

      public LinearTweenData(IRxRef<int> currentValue, int target, Duration duration, Action done = null)
      {
        this.currentValue = currentValue;
        this.target = target;
        this.done = F.opt(done);
        delta = 0;
        // Seconds per single step, e.g. 0.33 s from 0 to 33 gives 0.01 s; when start equals target
        // the divisor is zero, but update then finishes at once and never reads rate.
        rate = duration.seconds / Mathf.Abs(currentValue.value - target);
      }

      /// <summary>
      /// Returns true only on the frame after the target is reached, calling done then; the owner
      /// removes it on that true, so done fires once.
      /// </summary>
      public bool update()
      {
        if (currentValue.value == target)
        {
          foreach (var action in done) action();
          return true;
        }
        delta += Time.deltaTime;
        // Catches up after long frames, e.g. rate 0.01 and deltaTime 0.033 advance three steps and
        // carry 0.003 s to the next frame.
        while (delta > rate && currentValue.value != target)
        {
          currentValue.value += Math.Sign(target - currentValue.value);
          delta -= rate;
        }
        return false;
      }
    }

    public new abstract class Init : LevelFinishedScreenNormal.Init
    {
      readonly LevelFinishedScreen backing;
      protected readonly List<LinearTweenData> numbers;

      /// <summary>
      /// Completes immediately by default; subclasses replace it with their animation chain.
      /// </summary>
      protected Func<Future<Unit>> workflow = () => Future.successful(F.unit);

      public override bool backButtonEnabled { get => false; }

      protected Init(
        LevelFinishedScreen backing,
        com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, RewardedAds ads)
        : base(backing, eventStream, ads)
      {
        this.backing = backing;

        numbers = new List<LinearTweenData>();

        // The label follows every counter step, and the subscription is tied to the backing
        // GameObject's lifetime.
        timeCurrent.subscribe(backing.gameObject, v => backing.timeText.text = v.ToString());

        backing.onUpdate += onUpdate;
      }

      readonly IRxRef<int> timeCurrent = RxRef.a(0);

      protected Future<Unit> showStars()
      {
        if (backing.stars.Length == 0) return Future.successful(F.unit);
        var lastStar = backing.stars.Last();
        // Waits for the last star's delay plus duration plus half a second, using only the last
        // array element's timing.
        var wait = lastStar.duration + lastStar.delay + 0.5f;
        backing.starsGO.SetActive(true);
        foreach (var dotAnim in backing.stars)
        {
          // Each star tween restarts together with its delay; particles start at the same moment.
          dotAnim.DORestart(true);
        }
        foreach (var particle in backing.starsParticles)
        {
          particle.Play();
        }
        return Future.delay(wait.seconds(), F.unit);
      }

      public override void prepareForShowing(LevelId levelId, LevelCompletedNormalData data)
      {
        base.prepareForShowing(levelId, data);
        var commonData = data.commonData;
        backing.starsGO.SetActive(false);
        backing.failedText.gameObject.SetActive(!commonData.state.isWon());
        backing.completeText.gameObject.SetActive(commonData.state.isWon());
        backing.backgroundDoTween.gameObject.SetActive(false);
        timeCurrent.value = 0;
        // The zero-based id is shown one-based with two digits, e.g. 0 shows "01" and 9 shows
        // "10".
        backing.levelNumber.text = String.Format("{0:00}", levelId.value + 1);
      }

      protected Future<Unit> showCompleteScreen()
      {
        backing.backgroundDoTween.gameObject.SetActive(true);
        backing.backgroundDoTween.DORestart(false);
        return Future.delay(backing.backgroundDoTween.duration.seconds(), F.unit);
      }
      /// <summary>
      /// Losing uses the same background tween as winning.
      /// </summary>
      protected Future<Unit> showFailedScreen() => showCompleteScreen();

      protected Future<Unit> hideBackground()
      {
        // The object is deactivated only after the reverse tween's full duration has passed.
        backing.backgroundDoTween.DOPlayBackwards();
        return Future.delay(backing.backgroundDoTween.duration.seconds(),
            () =>
            {
              backing.backgroundDoTween.gameObject.SetActive(false);
              return F.unit;
            });
      }

      protected Future<Unit> changeStarsState(bool enabled)
      {
        backing.starsGO.SetActive(enabled);
        return Future.successful(Unit.instance);
      }

      protected Future<Unit> refreshTimers(LevelCompletedNormalData data)
      {
        // The returned future completes only when the counter's done callback runs, which happens
        // the frame after it reaches the target time.
        var f = Future<Unit>.async(out var promise);
        numbers.Clear();
        timeCurrent.value = 0;

        // Counts whole seconds, e.g. 12.7 s counts 0 to 12 over 330 ms.
        numbers.Add(new LinearTweenData(timeCurrent, Mathf.FloorToInt(data.commonData.time), 330.milli(),
            () => promise.complete(Unit.instance)));
        return f;
      }

      void onUpdate()
      {
        // Drops each counter that has finished this frame.
        if (numbers.nonEmpty()) numbers.RemoveAll(time => time.update());
      }

      public override bool handleBack() => true;
    }
  }
    #endregion
}

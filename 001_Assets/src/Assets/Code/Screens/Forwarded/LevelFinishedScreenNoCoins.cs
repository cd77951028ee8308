/*
 * A level-end screen without coins that chains its animations into workflow when prepared and runs
 * them on entry. A lost level shows the background, then counts the time. A won level shows the
 * background, then counts the time and plays the stars in parallel. Both paths finish by showing
 * the interstitial and buttons.
 */
using System;
using Assets.Code.Screens.Events;
using Assets.Code.Configuration;
using Assets.Code.Models;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components;
using Assets.modules.module_sounds;
using ScreenEvent = Assets.Code.Screens.Events.ScreenEvent;
using com.beltelor.TLPLib.Functional;
using Assets.Code.Screens.Forwarded;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Android;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using Assets.Code.Cars.Customizable;
using Assets.Code.GameType;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded
{
  public class LevelFinishedScreenNoCoins : LevelFinishedScreen
  {
    public override LevelFinishedScreenNormal.Init createScreen(
      com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config,
      GameConfigCommon commonConfig, LORVARELAnalytics analytics, Option<GameCoinsModel> coinsModelOpt,
      Option<SoundInfo> watchAdToGetMoreCoinsSound, RewardedAds ads, CarMaterialFactory carMaterialFactory,
      Option<CurrencyModule> currencyModuleOpt
    ) => new Init(this, eventStream, ads);

    public class Init : LevelFinishedScreen.Init
    {
      protected override ScreenEvent onHomeClicked => ScreenEventHomeClicked.instance;

      public Init(LevelFinishedScreenNoCoins backing, com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, RewardedAds ads)
        : base(backing, eventStream, ads)
      { }

      public override void prepareForShowing(LevelId levelId, LevelCompletedNormalData data)
      {
        base.prepareForShowing(levelId, data);
        // Storing rather than running the chain delays it until onEnter; if prepareForShowing has
        // not run first, entering runs the previous or default workflow.
        workflow = () =>
          {
            var wait = !data.commonData.state.isWon()
              ? showFailedScreen().flatMap(_ => refreshTimers(data))
              : showCompleteScreen().flatMap(_ => refreshTimers(data).zip(showStars(), (__, ___) => Unit.instance));

            return wait.flatMap(_ => showInterstitialAndButtonsAndRateUs());
          };
      }

      public override void onEnter()
      {
        base.onEnter();
        // The returned future is not kept, so entering only starts the chain.
        workflow();
      }
    }
  }
}

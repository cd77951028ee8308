/*
 * Runs the end-of-level screen that, on a won level, awards either a locked car or coins and plays
 * it out as one chain of futures. The chain runs: completion screen and stars, box pop, box
 * opening, car or coin reveal, coin count-up, an optional rewarded-ad offer, outro and
 * interstitial. prepareForShowing picks the winnings, credits coins at once and stores the chain
 * in workflow, and onEnter later runs it. A lost level gets a shorter chain: failed screen,
 * timers, then interstitial, buttons and rate-us. Init keeps the shared state: the winnings, the
 * displayed coin count bound to coinAmount, and particlesAnimating, which makes the back button be
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.LevelFinish;
using Assets.modules.module_sounds;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Rng = com.beltelor.TLPLib.Data.Rng;

namespace Assets.Code.Screens.Forwarded
{
  public class LevelFinishedScreenWithCoins : LevelFinishedScreen
  {
    [SerializeField, NotNull] protected WinningsBox winningsBox;
    /// <summary>
    /// Turned on in prepareForShowing for a won level and turned off again by hideAll and at the
    /// end of outro.
    /// </summary>
    [SerializeField, NotNull] protected InvisibleUIClickEventsReceiver buttonDisable;
    [SerializeField, NotNull] protected WatchIncentivizedAdButton watchIncentivizedAdButton;
    /// <summary>
    /// Made visible only by showCompleteScreenWithCoins, on the coin branch; hidden while
    /// preparing.
    /// </summary>
    [SerializeField, NotNull] GameObject coinPile;
    /// <summary>
    /// Its text is rewritten from currencyCurrent on every change, so the count-up tweens show
    /// here.
    /// </summary>
    [SerializeField, NotNull] Text coinAmount;

    /// <summary>
    /// The config is cast to FKRsGameConfig, so any other IGameSpecificConfig implementation throws
    /// InvalidCastException here.
    /// </summary>
    public override LevelFinishedScreenNormal.Init createScreen(
      com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config, 
      GameConfigCommon commonConfig, LORVARELAnalytics analytics,
      Option<GameCoinsModel> coinsModelOpt, 
      Option<SoundInfo> watchAdToGetMoreCoinsSound, 
      RewardedAds ads,
      CarMaterialFactory carMaterialFactory, Option<CurrencyModule> currencyModuleOpt
    ) => 
      new Init(
        this, eventStream, world, (FKRsGameConfig) config, commonConfig, analytics,
        coinsModelOpt, watchAdToGetMoreCoinsSound, ads, carMaterialFactory, currencyModuleOpt
      );

    /// <summary>
    /// A click on this forwarder ends the box pop wait in showWinningBox early.
    /// </summary>
    [SerializeField, NotNull] UIClickForwarder box;

    public struct CarWinnings
    {
      public readonly CarsSkinModel car;

      public CarWinnings(CarsSkinModel car) {
        this.car = car;
      }
    }

    public struct CurrencyWinnings
    {
      readonly float placeCoinMultiplier;
      readonly int amount;

      /// <summary>
      /// Rounds the scaled amount, e.g. 12 coins with multiplier 1.5 gives 18; prepareForShowing
      /// uses the default multiplier 1, so there fullAmount equals amount.
      /// </summary>
      public int fullAmount => (amount * placeCoinMultiplier).roundToInt();

      public CurrencyWinnings(int amount, float multiplier = 1.0f) {
        this.amount = amount;
        placeCoinMultiplier = multiplier;
      }
    }

    public struct Winnings : IEquatable<Winnings>
    {
      public readonly Either<CarWinnings, CurrencyWinnings> value;

      public Winnings(Either<CarWinnings, CurrencyWinnings> value) {
        this.value = value;
      }
      
      public override string ToString() => $"Winnings(value: {value})";

      #region Equals

      /// <summary>
      /// Starting from 0, (0 * 397) ^ h is just h, so the hash equals the wrapped Either's hash,
      /// consistent with Equals.
      /// </summary>
      public override int GetHashCode() {
        var hashCode = 0;
        unchecked {
            hashCode = (hashCode * 397) ^ value.GetHashCode();
        }
        return hashCode;
      }
      public bool Equals(Winnings other) => value.Equals(other.value);
      /// <summary>
      /// Unboxes only when obj really is a Winnings; null or another type yields false.
      /// </summary>
      public override bool Equals(object obj) => 
        !ReferenceEquals(null, obj) && obj is Winnings && Equals((Winnings) obj);
      public static bool operator ==(Winnings left, Winnings right) => left.Equals(right);
      public static bool operator !=(Winnings left, Winnings right) => !left.Equals(right);
      #endregion
    }

    public class Init : LevelFinishedScreen.Init
    {
      /// <summary>
      /// Preference key under which the incentivized button's cooldown is kept, paired with
      /// finishRewardedCooldown from the config.
      /// </summary>
      const string REWARDED_PREF_KEY = "finish-rewarded-coooldown";
      
      #region events data

      readonly LevelFinishedScreenWithCoins backing;
      readonly LORVARELAnalytics analytics;
      protected readonly WorldModel world;
      protected readonly FKRsGameConfig config;
      /// <summary>
      /// Assigned only when a won level is prepared; the ad button handler and the workflow read it
      /// later.
      /// </summary>
      protected Winnings winnings;
      protected int currencyTarget;
      bool levelWon;
      readonly GameCoinsModel gameCoins;
      readonly WatchIncentivizedAdButton.Init watchIncentivizedInit;
      readonly Option<SoundInfo> watchAdToGetMoreCoinsSound;
      readonly GameConfigCommon commonConfig;
      readonly CarMaterialFactory carMaterialFactory;
      readonly CurrencyModule currencyModule;
      readonly Subject<Unit> _onBoxShown = new Subject<Unit>();

      public com.beltelor.TLPLib.Reactive.IObservable<Unit> onBoxShown => _onBoxShown;

      protected readonly Subject<Either<CarWinnings, CurrencyWinnings>> _onBoxOpened = new Subject<Either<CarWinnings, CurrencyWinnings>>();

      public com.beltelor.TLPLib.Reactive.IObservable<Either<CarWinnings, CurrencyWinnings>> onBoxOpened => _onBoxOpened;

      readonly Subject<Unit> _onCoinsCounted = new Subject<Unit>();

      public com.beltelor.TLPLib.Reactive.IObservable<Unit> onCoinsCounted => _onCoinsCounted;
      #endregion
      
      /** how much coins are showing rn? */
      protected readonly IRxRef<int> currencyCurrent = RxRef.a(0);
      WinningsBox winningsBox => backing.winningsBox;
      /// <summary>
      /// Passed by ref to each draw, so every call writes the advanced state back and later draws
      /// differ.
      /// </summary>
      Rng rng = Rng.now;
      /// <summary>
      /// True while the box pops in and during outro; handleBack returns true then, so back presses
      /// are consumed.
      /// </summary>
      bool particlesAnimating;

      public Init(
        LevelFinishedScreenWithCoins backing,
        com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
        WorldModel world, FKRsGameConfig config,
        GameConfigCommon commonConfig,
        LORVARELAnalytics analytics,
        Option<GameCoinsModel> coinsModelOpt,
        Option<SoundInfo> watchAdToGetMoreCoinsSound,
        RewardedAds ads,
        CarMaterialFactory carMaterialFactory, Option<CurrencyModule> currencyModuleOpt
      ) : base(backing, eventStream, ads) {
        this.world = world;
        this.config = config;
        this.commonConfig = commonConfig;
        this.analytics = analytics;
        this.backing = backing;
        this.carMaterialFactory = carMaterialFactory;
        this.watchAdToGetMoreCoinsSound = watchAdToGetMoreCoinsSound;
        // Both options are unwrapped with get, so this screen expects a coins model and a currency
        // module to be present.
        gameCoins = coinsModelOpt.get;
        // Subscription lives as long as backing.gameObject, keeping the on-screen number in step
        // with currencyCurrent.
        currencyCurrent.subscribe(backing.gameObject, v => backing.coinAmount.text = v.ToString());
        currencyModule = currencyModuleOpt.get;

        watchIncentivizedInit = new WatchIncentivizedAdButton.Init(
          backing.watchIncentivizedAdButton, 
          REWARDED_PREF_KEY, 
          config.levelFinishSettings.finishRewardedCooldown
        );
        // Acts only after the cooldown ends and only for a currency prize with a positive amount;
        // a car prize has no right value, so nothing happens.
        watchIncentivizedInit.uiClick.subscribe(backing.gameObject, _ => {
          if(watchIncentivizedInit.adCooldownFinished) {
            foreach (var v in winnings.value.rightValue) {
              if (v.fullAmount > 0) showAdToDoubleCoin(v);
            }
          }
        });

        // The button shakes only when an ad is available and the cooldown has ended; either
        // condition failing stops it.
        gameCoins.rewardedAdAvailable.subscribe(
          backing.gameObject, 
          isAdAvailable => watchIncentivizedInit.changeShakeState(isAdAvailable && watchIncentivizedInit.adCooldownFinished));
      }

      #region Box

      /// <summary>
      /// Completes on whichever comes first, the timer or a click on the box; tryComplete lets the
      /// second one pass harmlessly.
      /// </summary>
      Future<Unit> showWinningBox() {
        Promise<Unit> promise;
        var ret = Future<Unit>.async(out promise);

        winningsBox.gameObject.SetActive(true);
        winningsBox.boxClosed.gameObject.SetActive(true);
        winningsBox.boxPopAnimation.DORestart(false);
        
        foreach (var box in backing.winningsBox.enabledBoxAnimations) {
          box.DORestart(false);
        }
        particlesAnimating = true;
        _onBoxShown.push(F.unit);  

        // Rotation is reset so a box left turned by a previous showing starts upright.
        winningsBox.boxClosed.transform.rotation = Quaternion.identity;
        
        // Wait is pop duration plus its delay plus 0.5 s, e.g. 0.6 + 0.2 + 0.5 = 1.3 s;
        // particlesAnimating clears only here, even if a click finished the future earlier.
        ASync.WithDelay(
          winningsBox.boxPopAnimation.duration + winningsBox.boxPopAnimation.delay +
          0.5f,
          () => {
            promise.tryComplete(Unit.instance);
            particlesAnimating = false;
          }
          , backing
          );

        var clickOnTheBoxSub = backing.box.onClick.subscribe(
          NoOpDisposableTracker.instance, 
          _ => promise.tryComplete(Unit.instance)
        );
        // The box click subscription is dropped once the future completes, so later clicks do
        // nothing.
        ret.onComplete(_ => clickOnTheBoxSub.unsubscribe());
        
        return ret;
      }
      #endregion

      #region Coins win

      /// <summary>
      /// Lets the player tap spawned coins; the step ends when the tapped count reaches
      /// coinsToSpawn or when Next is pressed.
      /// </summary>
      Future<Unit> showCoinsWin() {
        Promise<Unit> promise;
        var ret = Future<Unit>.async(out promise);


        var winBox = backing.winningsBox;
        var coinsToClick = winBox.coinsToClick;

        void completePromiseAndHideCoinsWin() {
          coinsToClick.gameObject.SetActive(false);
          promise.complete(Unit.instance);
        }

        coinsToClick.gameObject.SetActive(true);
        coinsToClick.spawnCoinsToClick(winBox.coinsToSpawn, currencyModule.gameCoinSprite);
        coinsToClick.next.gameObject.SetActive(true);
        // Glitter from the box opening is stopped while the coins are shown.
        winBox.glitter.Stop();

        var subCoinsClicked = coinsToClick.coinsClicked.subscribe(
          NoOpDisposableTracker.instance, 
          clickedCount => {
            if (clickedCount >= winBox.coinsToSpawn) completePromiseAndHideCoinsWin();
          }
        );

        var subNextClicked = coinsToClick.next.onClick.subscribe(
          NoOpDisposableTracker.instance, 
          _ => completePromiseAndHideCoinsWin()
        );

        ret.onComplete(_ => {
          subNextClicked.unsubscribe();
          subCoinsClicked.unsubscribe();
        });

        return ret;
      }
      #endregion

      #region Car win

      /// <summary>
      /// Shows the won car with Play, Close and Watch Ad buttons and completes when Play or Close
      /// is pressed; the tracker disposes every subscription on completion.
      /// </summary>
      Future<Unit> showCarWin(CarWinnings carWin) =>
        Future<Unit>.async((promise, future) => {
          var tracker = new DisposableTracker();
          var carButton = winningsBox.carButton;

          var rewardedShown = false.toRxRef();
          var rewardedRequired = commonConfig.rewardedAdRequiredToWinCar;
          // True only while an ad is available, none has been watched yet and the config requires
          // an ad to win the car; it decides which button shows.
          var shouldForceRewarded = ads.rewardedAdAvailable.zip(rewardedShown, (rewardedAvailable, rewShown) =>
            rewardedAvailable && !rewShown && rewardedRequired
          );
          tracker.track(shouldForceRewarded.subscribe(backing.gameObject, shouldShow => {
            carButton.play.gameObject.SetActive(!shouldShow);
            carButton.watchAd.gameObject.SetActive(shouldShow);
          }));

          void completeFutureAndHideButton() {
            // Closing unlocks the car unless an ad is still forced, e.g. required and available
            // but unwatched means Close leaves it locked; if no ad is available it unlocks anyway.
            if (!shouldForceRewarded.value) carWin.car.unlockPermanently();
            carButton.gameObject.SetActive(false);
            promise.complete(Unit.instance);
          }

          carButton.gameObject.SetActive(true);
          carButton.setModel(carWin.car, carMaterialFactory);
          carButton.showCarSprite.value = true;
          // Close and Play fire once each; Play also pushes the car to _selectNewCar before
          // finishing.
          carButton.close.onClick.subscribeForOneEvent(tracker, _ => completeFutureAndHideButton());
          carButton.play.onClick.subscribeForOneEvent(tracker, _ => {
            _selectNewCar.push(carWin.car);
            completeFutureAndHideButton();
          });
          // Not one-shot, so the player may retry; a fully watched video unlocks the car and sets
          // rewardedShown, which swaps Watch Ad for Play.
          carButton.watchAd.onClick.subscribe(tracker, _ => {
            foreach (var rewarded in ads.showRewarded(analyticsScreenName())) {
              rewarded.videoWatched.onComplete(watched => {
                if (watched) {
                  carWin.car.unlockPermanently();
                  rewardedShown.value = true;
                }
              });
            }
          });
          future.onComplete(_ => tracker.Dispose());
        });

      #endregion

      #region Currency win

      /// <summary>
      /// The foreach runs only when showRewarded yields a shown ad; otherwise, or when the video is
      /// skipped, an already-completed future is returned.
      /// </summary>
      Future<Unit> showAdToDoubleCoin(CurrencyWinnings coins) {
        foreach (var result in ads.showRewarded(analyticsScreenName())) {
          return result.videoWatched.flatMap(watched => {
            if (watched) {
              watchIncentivizedInit.resetCooldownTimer();
              watchIncentivizedInit.setActive(false);
              // Coins were already credited once in prepareForShowing, so adding fullAmount again
              // doubles the award; e.g. 40 becomes 80 in total.
              gameCoins.coins += coins.fullAmount;
              // The display tweens to twice fullAmount over 330 ms, e.g. 40 counts up to 80, and
              // the future completes when the tween ends.
              var doubleTheCoins = coins.fullAmount * 2;
              return Future<Unit>.async(p => numbers.Add(new LinearTweenData(
                currencyCurrent, doubleTheCoins, 330.milli(), () => p.complete(F.unit)
              )));
            }
            else return Future.successful(F.unit);
          });
        }
        return Future.successful(F.unit);
      }

      /// <summary>
      /// Offers to double the coin prize; completes when the popup has scaled out after Close, or
      /// after the ad flow ends.
      /// </summary>
      protected Future<Unit> showFreeCoinsPopup(CurrencyWinnings coins) {
        Promise<Unit> promise;
        var ret = Future<Unit>.async(out promise);

        var freeCoinsPopUp = backing.winningsBox.freeCoinsPopup;
        var coinsString = coins.fullAmount.ToString();
        // Both coin piles show the same amount, the prize and its matching double.
        winningsBox.leftPileText.text = coinsString;
        winningsBox.rightPileText.text = coinsString;

        var closeSub = freeCoinsPopUp.closeButton.onClick.subscribeForOneEvent(
          NoOpDisposableTracker.instance, _ => {
            // Declining re-enables and animates in the incentivized button, so the ad can still be
            // watched later.
            watchIncentivizedInit.setActive(true);
            watchIncentivizedInit.animateIn();
            closePopup();
          }
        );
        var watchSub = freeCoinsPopUp.watchAd.onClick.subscribeForOneEvent(
          NoOpDisposableTracker.instance,
          _ => {
            // The popup is hidden right away, and closePopup then runs once the ad future
            // finishes, watched or not.
            freeCoinsPopUp.gameObject.SetActive(false); // popup closed for watching ad
            var future = showAdToDoubleCoin(coins);
            future.onComplete(__ => closePopup());
          }
        );

        ret.onComplete(_ => {
          watchSub.unsubscribe();
          closeSub.unsubscribe();
        });
        
        freeCoinsPopUp.gameObject.SetActive(true);
        // From() makes the popup grow out of zero scale to its current size.
        freeCoinsPopUp.transform.DOScale(Vector3.zero, 0.33f).From().Play();
        
        return ret;

        // Scales out, then deactivates and restores scale one so the next From() animation starts
        // from full size; completing the promise ends the step.
        void closePopup() {
          freeCoinsPopUp.transform.DOScale(Vector3.zero, 0.33f).Play().OnComplete(
            delegate {
              freeCoinsPopUp.gameObject.SetActive(false);
              freeCoinsPopUp.transform.localScale = Vector3.one;
              promise.complete(Unit.instance);
            }
          );
        }
      }

      protected override ScreenEvent onHomeClicked => ScreenEventHomeClicked.instance;

      /**
       * Returns a future which completes when all the coins are collected and new value is established.
       */
      protected Future<Unit> coinTimer(int coins) {
        // Restarts the display at 0 and tweens it to coins over 330 ms via the numbers list.
        Promise<Unit> promise;
        var ret = Future<Unit>.async(out promise);

        currencyCurrent.value = 0;
        numbers.Add(new LinearTweenData(currencyCurrent, coins, 330.milli(), () => promise.complete(Unit.instance)));

        return ret;
      }
      #endregion
      #region Box

      /// <summary>
      /// Toggles and plays or stops both opening flashes; exceptions are logged, not rethrown, and
      /// the returned future is always already completed.
      /// </summary>
      protected Future<Unit> setParticleSystemsActive(bool value) {
        try {
          winningsBox.openingFlash.              gameObject.SetActive(value);
          winningsBox.openingFlashBang.       gameObject.SetActive(value);
          
          if (value) {
            winningsBox.openingFlash.Play();
            winningsBox.openingFlashBang.Play();
          }
          else {
            winningsBox.openingFlash.Stop();
            winningsBox.openingFlashBang.Stop();
          }
        } catch (Exception e) {
          // Logs whether winningsBox is null and the Unity boolean of backing, to show which
          // reference was gone.
          Log.d.error($@"Error when activating/deactivating particles {
            nameof(winningsBox)} {winningsBox == null
            }, LevelFinishedScreenWithCoins {(bool) backing}", e);
        }

        return Future<Unit>.successful(Unit.instance);
      }

      /// <summary>
      /// Flashes start at once; after 0.25 s the closed box and glitter visibility are set, and
      /// after prizePopDelay more the future completes.
      /// </summary>
      protected virtual Future<Unit> openWinningBox(bool closedBoxActive, bool glitterActive, float prizePopDelay) {
        Promise<Unit> promise;
        var ret = Future<Unit>.async(out promise);

        setParticleSystemsActive(true);

        ASync.WithDelay(
          0.25f,
          delegate {
            winningsBox.boxClosed.gameObject.SetActive(closedBoxActive);
            winningsBox.glitter.gameObject.SetActive(glitterActive);
            winningsBox.openingFlashBang.gameObject.SetActive(glitterActive);
            winningsBox.glitter.Play();

            ASync.WithDelay(
              prizePopDelay,
              () => promise.tryComplete(Unit.instance)
            );
          });

        return ret;
      }
      #endregion

      #region Box opined

      /// <summary>
      /// Reports whether the incentivized button could render, then branches on ad availability and
      /// cooldown state.
      /// </summary>
      protected virtual Future<Unit> currencyBoxOpened(CurrencyWinnings currencyWinnings) {
        Promise<Unit> promise;
        var ret = Future<Unit>.async(out promise);

        var rewardedAdAvailable = gameCoins.rewardedAdAvailable.value;
        analytics.report(new AE_LORVARELAds_IncentivizedButtonRender(
          rewardedAdAvailable, nameof(LevelFinishedScreenWithCoins)
        ));

        if (rewardedAdAvailable) {
          // Animate in for the ad availability.
          watchIncentivizedInit.setActive(!watchIncentivizedInit.adCooldownFinished);
          if(watchIncentivizedInit.adCooldownFinished) {
            watchAdToGetMoreCoinsSound.playIfSet();
            // The step waits for the popup to close, including any ad it started.
            showFreeCoinsPopup(currencyWinnings).onComplete(
              _ => { promise.complete(Unit.instance); }
            );
          } else {
            watchIncentivizedInit.animateIn();
            promise.complete(Unit.instance);
          }
        }
        else {
          promise.complete(Unit.instance);
        }

        return ret;
      }
      #endregion
      
      #region Overriding from normal screen

      /// <summary>
      /// Plays the box pop backwards, and after its duration hides the box, stops particles and
      /// pauses the box animations before showing rate-us and the buttons.
      /// </summary>
      protected virtual Future<Unit> outro() {
        Promise<Unit> promise;
        var ret = Future<Unit>.async(out promise);

        winningsBox.boxPopAnimation.DOPlayBackwards();
        particlesAnimating = true;
        
        
        
        ASync.WithDelay(
          winningsBox.boxPopAnimation.duration,
          () => {
            // onCoinsCounted fires only here, after the reverse pop, on both the car and coin
            // branches.
            _onCoinsCounted.push(F.unit);
            particlesAnimating = false;
            winningsBox.gameObject.SetActive(false);
            winningsBox.carButton.gameObject.SetActive(false);
            backing.buttonDisable.gameObject.SetActive(false);
            setParticleSystemsActive(false);
            foreach (var box in backing.winningsBox.enabledBoxAnimations) {
              box.DOPause();
            }
            winningsBox.glitter.gameObject.SetActive(false);
            winningsBox.glitter.Stop();
            showRateUsDialog();
            showButtons();
            promise.complete(Unit.instance);
          });

        return ret;
      }
      #endregion

      #region win/loose

      /// <summary>
      /// A car is chosen only if some locked car exists and either this finish count is in the
      /// guaranteed list or a roll is at most the base chance; e.g. chance 0.1 and roll 0.07 give a
      /// car.
      /// </summary>
      protected virtual Either<CarWinnings, CurrencyWinnings> getRandomWinnings(
        uint finishedTimes, LevelFinishRewards rewards, List<CarsSkinModel> eligibleCars,
        Fn<CurrencyWinnings> getCurrencyWinnings
      )
        => eligibleCars.Count > 0 && 
           (rewards.guaranteedCarWinningAfter.Contains(finishedTimes) || rng.nextFloat(ref rng) <= rewards.baseCarWinningChance)
          ? (Either<CarWinnings, CurrencyWinnings>) new CarWinnings(eligibleCars.random(ref rng).get)
          : getCurrencyWinnings();

      /// <summary>
      /// Example: distance 100, coinsPerUnit 0.5, bonus 0.2, maxSpeed 30 gives 100 * 0.5 * 1.2 * 30
      /// / 30 = 60, floored.
      /// </summary>
      static int generateCurrencyWinnings(
        // car run time
        float distance, 
        // car max speed w/ upgrades
        float maxSpeed,
        LevelFinishRewards rewards,
        ref Rng rng
      ) =>
        // how much units we've traveled / how much coins per unit / bonus rng
        Mathf.FloorToInt(
          distance *
          rewards.coinsPerUnit *
          (1 + rng.nextFloatInRange(rewards.randomBar, ref rng)) 
          * 30 / maxSpeed
        );

      #endregion

      #region Workflow
      
      /// <summary>
      /// Resets every reward element to hidden so a reused screen starts clean before the branch
      /// below turns parts back on.
      /// </summary>
      protected void hideAll() {
        backing.buttonDisable.gameObject.SetActive(false);
        backing.coinPile.SetActive(false);
        watchIncentivizedInit.setActive(false);
        winningsBox.boxClosed.gameObject.SetActive(false);
        winningsBox.gameObject.SetActive(false);
        winningsBox.freeCoinsPopup.gameObject.SetActive(false);
        winningsBox.coinsToClick.next.gameObject.SetActive(false);
      }

      /// <summary>
      /// Must run before onEnter, because onEnter invokes the workflow this method assigns.
      /// </summary>
      public void prepareForShowing(LevelId levelId, LevelCompletedFkrData data) {
        base.prepareForShowing(levelId, data.levelCompleteData);
        var common = data.levelCompleteData.commonData;

        currencyCurrent.value = 0;
        hideAll();

        levelWon = common.state.isWon();
        if (levelWon) {
          var levelFinishRewards = config.levelFinishSettings;
          // Only unlocked-state-false cars outside the default set can be won.
          var eligibleCars = world.carsSkinModelsWithoutDefaultCars.Where(c => !c.isUnlocked.value).ToList();
          // The multiplier defaults to 1 and scales only the distance coins, not collected or
          // additional ones.
          var currencyWinningsMultiplier = data.coinMultiplier.getOrElse(1);
          winnings = new Winnings(getRandomWinnings(
            common.finishedTimes.value, levelFinishRewards, eligibleCars,
            () => {
              var coinsReward = common.coinsReward;
              // Sum example: 5 additional plus 12 collected plus distance coins 60 times
              // multiplier 2, giving 137.
              var amount = coinsReward.options.additionalCoins.toIntClamped();
              foreach (var coinsCollected in coinsReward.coinsCollectedInLevelOpt) {
                amount += coinsCollected.toIntClamped();
              }
              if (coinsReward.options.addCoinsForDistance) {
                var coinsForDistance =
                  (generateCurrencyWinnings(
                     common.distance, common.maxSpeed, levelFinishRewards, ref rng
                   ) * currencyWinningsMultiplier).toIntClamped();
                amount += coinsForDistance;
              }

              return new CurrencyWinnings(amount);
            }
          ));
          // A car is loaded into the button up front; coins are credited to gameCoins here, before
          // any animation plays.
          winnings.value.voidFold(
            car => {
              winningsBox.carButton.setModel(car.car, carMaterialFactory);
              winningsBox.carButton.showCarSprite.value = true;
            },
            currency => gameCoins.coins += currency.fullAmount
          );
          backing.coinPile.SetActive(false);

          backing.buttonDisable.gameObject.SetActive(true);
          winningsBox.boxClosed.gameObject.SetActive(true);
          winningsBox.gameObject.SetActive(false);

          // Each step starts only when the previous future completes; timers and stars run side by
          // side and are joined by zip.
          this.workflow = () =>
            showCompleteScreen()
              .flatMap(_ => 
                 refreshTimers(data.levelCompleteData)
                   .zip(showStars(), (__, ___) => F.unit))
              .flatMap(_ => changeStarsState(false))
              .flatMap(_ => hideBackground())
              .flatMap(_ => showWinningBox())
              .flatMap(_ => {
                // Show box
                _onBoxOpened.push(winnings.value);
                // Opens with no closed box, glitter on and no extra delay, so this step ends about
                // 0.25 s later.
                return openWinningBox(false, true, 0.0f);
              })
              .flatMap(_ => winnings.value.fold(
                 carWinnings => showCarWin(carWinnings)
                                .flatMap(__ => showCompleteScreen())
                                // after car is shown as complete, show buttons
                                .flatMap(__ => changeStarsState(true)),
                 coinWin =>
                   showCoinsWin()
                     .flatMap(__ => showCompleteScreenWithCoins())
                     .flatMap(__ => changeStarsState(true))
                     // counting up coins
                     .flatMap(__ => coinTimer(coinWin.fullAmount))
                     .flatMap(__ => currencyBoxOpened(coinWin))
               ))
              .flatMap(_ => outro())

              .flatMap(_ => showAdIfNotTest(common.testModeRestart));
        }
        else {
          // A lost level skips the box and winnings entirely.
          this.workflow = () => showFailedScreen()
            .flatMap(_ => refreshTimers(data.levelCompleteData))
            .flatMap(_ => showInterstitialAndButtonsAndRateUs())
            ;
        }
      }

      Future<Unit> showAdIfNotTest(bool testMode) {
        // The interstitial is skipped for test-mode restarts; either way the step completes
        // immediately.
        if (!testMode) showInterstitialAd();
        return Future<Unit>.successful(Unit.instance);
      }

      Future<Unit> showCompleteScreenWithCoins() {
        backing.coinPile.SetActive(true);
        return showCompleteScreen();
      }

      #endregion

      #region IScreen

      /// <summary>
      /// Back is consumed while particles animate; otherwise the base screen decides.
      /// </summary>
      public override bool handleBack() => 
        particlesAnimating || base.handleBack();

      public override void onEnter() {
        base.onEnter();
        workflow();
      }
      #endregion
    }
  }
  
}

/*
 * Wires up startup for the coin-based game mode and hands three factory lambdas to the shared
 * generic init, which calls them to build the ads, screens and purchases parts. Before that it
 * builds the ads part, the state model, the coin counter view, the daily rewards object and the
 * notification scheduling. These objects are captured by the lambdas and shared across the parts.
 * The notable shared pieces are gameState, gameCoinsView, the coinButtonPressed subject (given
 * both to the buy-coins dialog and to the purchases part) and disableCoinsViewPlusIconPromise,
 * which is created here but only handed on through the screens args. The purchases factory
 * receives the screens part, so it runs after it.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Code.Configuration;
using UnityEngine;
using Assets.Code.GameType;
using Assets.Code.Models;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using Assets.Code.Currency;
using Code.Screens.Forwarded;
using Assets.Code.Daily;
using Assets.Code.Init.LocalNotification;
using UnityEngine.UI;

namespace Assets.Code.Init {
  public class MainControllerFKRs : MainController<AdsInitPartFKRs, ScreensInitPartFKR, PurchasesInitPartFKRs> {
    public static IEnumerator init(
      MainControllerInitArgs args, FKRsGameConfig gameConfig, DataForGameTypeFKR gameData
    ) {
      var notifications = LocalNotifications.createInstance();
      // The subscription lives as long as args.commonArgs.tracker. Every notification is logged,
      // but analytics are reported only for notifications whose userData the scheduler recognises
      // as its own.
      notifications.receivedNotifications.subscribe(args.commonArgs.tracker, notification => {
        Log.d.debug($"Notification received: {notification.asString()}");
        if (LocalNotificationScheduler.checkUserDataIsLocalNotification(notification: notification.userData)) {
          args.analytics.report(new AE_LocalNotificationOpened(
            new LocalNotificationId(notification.id),
            DateTime.Now,
            notification.userData));
        }
      });

      var adsInitPart = new AdsInitPartFKRs(
        args: new AdsInitPartArgs(
          offerwall: args.offerwall,
          subsystem: args.ads,
          analytics: args.analytics,
          gameConfig: args.gameConfigCommon,
          adsDisabled: args.adsDisabled,
          ggPromotion: args.ggPromotion
        ),
        wModels: args.commonArgs.modelsInitPart.wModels,
        gameConfig: gameConfig
      );

      var gameState = new FKRsStateModel(
        adsInitPart.rewardedAds.rewardedAdAvailable, args.analytics);
      // With no IAB this is a constant false. Otherwise it is true only once billingSupported has
      // produced a value whose nested option is present.
      var billingSupport = args.iab.fold(
        RxVal.cached(false), 
        iab => iab.billingSupported
          .toRxVal()
          .map(opt => opt.flatten().isSome)
      );
      // The promise is passed out through the screens args. Until it is completed,
      // disableCoinsViewPlusIconRx reads false.
      var disableCoinsViewPlusIconF = Future<IRxVal<bool>>.async(out var disableCoinsViewPlusIconPromise);
      var disableCoinsViewPlusIconRx = disableCoinsViewPlusIconF.toRxVal(false);
      // The result is true only when all three inputs agree. For example, billing true, icon not
      // disabled and canBuyCoins true gives true, while any single false gives false.
      var buyingCoinsSupported = RxValOps.zip(
        billingSupport, 
        disableCoinsViewPlusIconRx, 
        args.unlockedFeatures.canBuyCoins,
        func: (_billingSupported, _disableCoinsViewPlusIcon, canBuyCoins) =>
          _billingSupported && !_disableCoinsViewPlusIcon && canBuyCoins
      );
      var gameCoinsView = new GameCoinsView.Init(
        gameData.currencyModule.gameCoinsView.prefab.clone(parent: args.additionalButtonsPanel),
        gameState.gameCoins.rx,
        buyingCoinsSupported,
        gameData.currencyModule.gameCoinSprite
      );


      // The next-reward time from this model is used below when scheduling the daily reward
      // notification.
      var dailyRewardsModel = gameState.dailyRewardsModel;
      var dailyRewards = gameData.currencyModule.dailyRewards.prefab
        .clone(parent: args.screens.transform);
      var wModels = args.commonArgs.modelsInitPart.wModels;
      // The same weeklyWorldUnlock flag also gates the world-unlock notifications below.
      if (args.unlockedFeatures.weeklyWorldUnlock) {
        WorldUnlocker.unlockWorldIfNeeded(wModels);
      }

      // Local notifications
      Settings.localNotificationsEnabled.subscribe(args.commonArgs.tracker, on => {
        // When notifications are on, both known notifications are cancelled before rescheduling,
        // so each settings change leaves one copy of each rather than stacking duplicates. When
        // they are off, cancelAll clears everything.
        if (on) {
          notifications.cancelNotification(LocalNotificationScheduler.DAILY_REWARD);
          notifications.cancelNotification(LocalNotificationScheduler.WORLD_UNLOCK);

          if (args.unlockedFeatures.weeklyWorldUnlock) {
            // Each entry pairs an unlock time with the world to unlock, and each one gets its own
            // scheduled notification.
            foreach (var v in WorldUnlocker.needNotification(wModels)) {
              v.apply((unlockTime, unlockWorld) =>
                LocalNotificationScheduler.scheduleUnlockWorldNotification(
                  notifications,
                  unlockTime,
                  unlockWorld.binding.notificationTexts,
                  Log.@default,
                  args.analytics
                ));
            }
          }

          // The daily reward notification is scheduled whenever notifications are on, whatever the
          // weekly unlock flag is.
          LocalNotificationScheduler.scheduleDailyRewardNotification(
            notifications,
            dailyRewardsModel.nextRewardAvailableAt,
            dailyRewards.notificationTexts,
            Log.@default,
            args.analytics);
        }
        else notifications.cancelAll();
      });

      var coinIAPs = gameData.currencyModule.buyCoins;
      // The locked-car check is passed as a function, so it reads the cars' current isUnlocked
      // values at call time rather than at construction.
      var carUnlocksController = new CarUnlocksController(
        gameConfig.carSelectCfg.newCarUnlockingModel, 
        () => args.commonArgs.modelsInitPart.allCars.models.Any(car => !car.isUnlocked.value),
        notifications,
        args.analytics
      );

      // Collecting with the identity function keeps only the present values from billingSupported.
      var iabSupportedF = args.iab
        .map(iab => iab.billingSupported.collect(iabOpt => iabOpt))
        .extract();

      // Buy Coins Dialog
      var coinButtonPressed = new Subject<PurchasesInitPartFKRs.BuyingCoins>();

      // Game screens init
      return init(args.commonArgs,
        createAdsPart:
          () => adsInitPart,
        createScreensPart: (selectedWorld, ads) => {
          
          // This only describes how to build the button. The prefab clone happens when the lazy
          // value below is first read.
          Fn<BuyBoxButton.Init> createLotteryButton = () =>
            new BuyBoxButton.Init(
              prefabClone: gameData.currencyModule.lotteryButton.prefab.clone(parent: args.additionalButtonsPanel),
              coins: gameState.gameCoins.rx,
              price: gameConfig.coins.lottery.boxPrice,
              freeBoxes: gameState.gameFreeBoxes.rxBoxes
            );

          // The lazy wrapper defers the clone, so the lottery button is created only if a screen
          // actually reads it.
          var gameCoinIconFactory = F.loggedLazy("BuyBoxButton", createLotteryButton);

          // Each call clones a fresh dialog under the given parent. All dialogs share the same
          // coinButtonPressed subject with the purchases part, so presses reach it.
          ScreensInitPart.BuyCoinsDialog createBuyCoinsDialog = (screen, parent, onPurchaseSuccess) => {
            var binding = gameData.currencyModule.buyCoinsDialog.prefab.clone(parent: parent);

            return new BuyCoinsDialogBinding.Init(
              binding, screen, iabSupportedF, coinIAPs, 
              coinButtonPressed, onPurchaseSuccess, args.adsDisabled,
              adsInitPart.rewardedAds, gameState.gameCoins,
              gameConfig.coins.coinsToGiveForWatchedRewardedAd
            );
          };

          // Pooled objects are bare GameObjects carrying one Image set to the coin sprite. The
          // remaining pool hooks are left null.
          var gameCoinPoolGo = GameObjectPool.a(GameObjectPool.Init<GameObject>.withReparenting(
                              $"Coins {nameof(GameObjectPool)}",
                              () => {
                                var go = new GameObject("coin");
                                var image = go.AddComponent<Image>();
                                image.sprite = gameData.currencyModule.gameCoinSprite;
                                return go;
                              },
                              null, null, true, null));

          var createScreensArgs = createScreensInitPartArgsFkr(
            args: args,
            gameConfig: gameConfig,
            gameData: gameData,
            selectedWorld: selectedWorld,
            ads: ads,
            carUnlocksController: carUnlocksController,
            gameState: gameState,
            gameCoinsView: gameCoinsView,
            lotteryScreen: gameData.currencyModule.lotteryScreen,
            dailyRewards: dailyRewards,
            disableCoinsViewPlusIconPromise: disableCoinsViewPlusIconPromise,
            buyBoxButton: gameCoinIconFactory,
            createBuyCoinsDialog: createBuyCoinsDialog,
            coinPool: gameCoinPoolGo);

          // The purchases factory below reads buyCoinsScreen from this screens part.
          return new ScreensInitPartFKR(createScreensArgs);
        },
        createPurchasesPart: (screensPart) =>
          new PurchasesInitPartFKRs(
            new PurchasesInitPartArgs(
              args,
              gameData.gameIAPs,
              screensPart
            ),
            gameConfig, gameState.gameCoins, gameCoinsView, coinButtonPressed, screensPart.buyCoinsScreen
          )
      );
    }
    
    /// <summary>
    /// Wraps the common ScreensInitPartArgs together with the coin-mode extras. The car unlocks
    /// controller is always passed as present, and the parental gate flag is set to true.
    /// </summary>
    private static ScreensInitPartFKR.ScreensInitPartArgsFKR createScreensInitPartArgsFkr(MainControllerInitArgs args,
      FKRsGameConfig gameConfig, DataForGameTypeFKR gameData, IRxRef<WorldModel> selectedWorld, AdsInitPartFKRs ads,
      CarUnlocksController carUnlocksController, FKRsStateModel gameState, GameCoinsView.Init gameCoinsView,
      CurrencyModule.LotteryScreenPrefab lotteryScreen, DailyRewards dailyRewards,
      Promise<IRxVal<bool>> disableCoinsViewPlusIconPromise, ScreensInitPart.BuyCoinsDialog createBuyCoinsDialog, GameObjectPool<GameObject> coinPool,
      LazyVal<BuyBoxButton.Init> buyBoxButton)
    {
      return new ScreensInitPartFKR.ScreensInitPartArgsFKR(
        new ScreensInitPartArgs(args, gameData, selectedWorld, ads, gameConfig,
          carUnlocksController.some(), true, args.commonArgs.modelsInitPart.allCars),
        gameData, gameConfig, gameState, gameCoinsView, lotteryScreen, dailyRewards,
        disableCoinsViewPlusIconPromise, buyBoxButton, createBuyCoinsDialog, coinPool
      );
    }
  }
}

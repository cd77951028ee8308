/*
 * Adds coin and rewarded-video purchases to the world unlock, part customization and car select
 * screens, on top of the base purchases setup. Every coin buy path first calls
 * checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot. It resolves true at once when the
 * balance covers the price. Otherwise it shows a dialog and, if billing is supported, opens the
 * coin shop, resolving only when the shop closes or a purchase lands. On true, worlds and car
 * timers go through a Yes/No confirmation that deducts coins and runs the unlock, while parts are
 * charged directly. Once billing is supported, onBillingSupported links the coin buttons to
 * real-money purchases that add to saved coins and write them to disk.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.CarCustomization;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Unlock;
using Assets.Code.Utils;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Data.typeclasses;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using Code.Screens.Forwarded;
using UnityEngine;
using Future = com.beltelor.TLPLib.Concurrent.Future;

namespace Assets.Code.Init {
  /// <summary>
  /// Both overrides call the base method first, so the base wiring is in place before these
  /// subscriptions are added.
  /// </summary>
  public class PurchasesInitPartFKRs : PurchasesInitPart {
    private readonly PurchasesInitPartArgs args;
    private readonly FKRsGameConfig gameConfig;
    private readonly GameCoinsModel gameCoins;
    private readonly Currency.GameCoinsView.Init gameCoinsView;
    private readonly com.beltelor.TLPLib.Reactive.IObservable<BuyingCoins> coinButtonPressed;
    private readonly LazyVal<BuyCoinsScreen.Init> buyCoinsScreen;

    public PurchasesInitPartFKRs(
      PurchasesInitPartArgs baseArgs,
      FKRsGameConfig gameConfig, GameCoinsModel gameCoins, Currency.GameCoinsView.Init gameCoinsView,
      com.beltelor.TLPLib.Reactive.IObservable<BuyingCoins> coinButtonPressed,
      LazyVal<BuyCoinsScreen.Init> buyCoinsScreen
    ) : base(baseArgs) {
      this.gameConfig = gameConfig;
      this.gameCoins = gameCoins;
      this.gameCoinsView = gameCoinsView;
      this.coinButtonPressed = coinButtonPressed;
      this.buyCoinsScreen = buyCoinsScreen;
    }

    public override void init() {
      base.init();
      // With testing shortcuts on, worlds unlock for a fixed 600 instead of the configured
      // duration; the value is read once here, at init.
      var unlockTime = TestingShortcuts.enabled
        ? 600f : gameConfig.generalKids.worldUnlockDuration;

      screens.worldUnlock.onComplete(worldUnlockScreen => {
        // A watched rewarded video unlocks the selected world for the timed duration, then goes
        // back to world select and on to car select; the subscription is tied to the screen's game
        // object.
        worldUnlockScreen.watchedIncentivized.subscribe(worldUnlockScreen.gameObject, _ => {
          analytics.report(
            new AE_RVWatchedForWorld(selectedWorld.value.name)
          );
          selectedWorld.value.unlockTimed(unlockTime);
          sc.backTo(screens.worldSelect.strict);
          sc.goToNextScreen(screens.carSelect.strict.value);
        });

        worldUnlockScreen.buyWithCoins.gameObject.SetActive(true);
        var worldPrice = gameConfig.coins.worldCoinPrice;
        worldUnlockScreen.coinPrice.text = worldPrice.s();
        worldUnlockScreen.buyWithCoins.onClick.subscribe(worldUnlockScreen.gameObject, _ => {
          // The world is captured before the coin check, because the check may wait on dialogs and
          // the coin shop; the captured world is the one bought, even if the selection changes
          // meanwhile.
          var world = selectedWorld.value;
          checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(
            worldPrice, "buying_world", selectedWorld.value.name
          ).onComplete(enoughCoins => {
            if (enoughCoins)
              buyWorld(world, worldPrice);
          });
        });
      });

      // The loop body runs only when the screens part is the FKR variant and it has a
      // customization screen.
      foreach (var f in F.opt(screensInitPart as ScreensInitPartFKR).flatMap(a =>
        a.customizationScreenOpt
      )) {
        f.onComplete(screen => {
          screen.unlockPartWithCoins.subscribe(screen.gameObject, data => {
            checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(
              data.price, "buying_part", data.uniqueId
            ).onComplete(enoughCoins => {
              // Parts skip the confirmation dialog: coins are deducted and the unlock runs as soon
              // as the check passes.
              if (enoughCoins)
                buyPart(data.uniqueId, data.price, data.unlock);
            });
          });
        });
      }

      screens.carSelect.onComplete(screenRx => {
        // Maps each screen init to its car unlock data, which is empty when the init is not a car
        // select init.
        var carUnlocksRx = screenRx.map(init =>
          F.opt(init as CarSelectScreen.Init)
          .map(a => a.carUnlocksData)
        );
        // Holds the subscriptions for the current car unlock data so they can be dropped when a
        // new value arrives.
        var carUnlocksSubscriptions = new DisposableTracker();

        carUnlocksRx.subscribe(tracker, carUnlocksOpt => {
          // Drops the previous value's subscriptions before subscribing to the new one, so buttons
          // from an earlier init stop starting purchases.
          carUnlocksSubscriptions.Dispose();
          foreach (var carUnlocks in carUnlocksOpt) {
            // The unlock-all button is wired only when an IAB instance exists, and a click starts
            // the buy-all flow only if billing reports support at the moment of the click.
            foreach (var tlpIab in lorvarelIabOpt) {
              carUnlocks.unlockAllContent.subscribe(
                carUnlocksSubscriptions, 
                _ => {
                  foreach (var iapSupportd in tlpIab.billingSupported.value.flatten()) {
                    buyAllClicked(iapSupportd, false);
                  }
                } 
              );
            }

            carUnlocks.unlockCarWithCoins.subscribe(
              carUnlocksSubscriptions,
              _ => {
                var carUnlocksController = carUnlocks.controller;
                // The price is read at click time, before the coin check, so the amount checked
                // and the amount charged are the same even if the price changes while dialogs are
                // open.
                var unlockTimerToZeroPrice = carUnlocksController.currentPrice;
                // When no car is currently unlockable, the click does nothing.
                foreach (var car in carUnlocks.currentUnlockableCar) {
                  checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(
                    unlockTimerToZeroPrice, "buying_unlock_timer",
                    car.binding.uniqueIdentifier
                  ).onComplete(enoughCoins =>
                  {
                    if (enoughCoins)
                    {
                      Action onTimerToZeroSuccess = () =>
                        carUnlocksController.setTimerToZero();
                      
                      buyCarUnlockTimerToZero(
                        car, carUnlocksController.remainingUnlockTime,
                        unlockTimerToZeroPrice, onTimerToZeroSuccess
                      );
                    }
                  });
                }
              }
              );
          }
        });
      });
    }

    private Future<bool> checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(
      int price, string analyticsContext, string itemName
    ) {
      // Example: with 120 coins and a price of 100, this resolves true at once and no dialog or
      // analytics event is produced.
      if (gameCoins.coins >= price)
        return Future.successful(true);

      analytics.report(new AE_NotEnoughCoins(analyticsContext, itemName));
      // With billing supported, the player is asked whether to get more coins; declining resolves
      // false, and accepting opens the coin shop.
      if (lorvarelIabOpt.flatMap(a => a.billingSupported.value.flatten()).isSome) {
        return BuyBoxScreen
          .notEnoughCoinsDialog(dialogFactory.strict)
          .flatMap(result => result ? Future<bool>.async(promise =>
            sc.goToNextScreen(new BuyCoinsScreen.Init.InitEphemeral(
              buyCoinsScreen.strict,
              runOnDispose: () => promise.tryComplete(false),
              afterPurchase: () => promise.complete(gameCoins.coins >= price)
            ))
          ) : Future.successful(false));
      } else {
        // Without billing, only an informational dialog is shown and the purchase is declined.
        BuyBoxScreen.notEnoughCoinsInfo(dialogFactory.strict);
        return Future.successful(false);
      }
    }

    /// <summary>
    /// Yes deducts the price and runs the unlock, which is left to report success itself; No
    /// reports failure, and the same failure action is also passed as the dialog's last argument.
    /// </summary>
    private void buyDialog(Act<bool> reportAnalytics, Action unlockAction, int price, string action) {
      var yes = new ModalDialog.ButtonData(
        new ModalDialog.ButtonCommonData("Yes", ModalDialog.ButtonType.POSITIVE),
        new ModalDialog.BA_Code(() => {
          gameCoins.coins -= price;
          unlockAction();
        })
      );
      var ba_code = new ModalDialog.BA_Code(() => reportAnalytics(false));
      var no = new ModalDialog.ButtonData(
        new ModalDialog.ButtonCommonData("No", ModalDialog.ButtonType.NEGATIVE), ba_code
      );

      dialogFactory.strict.createQuestion(
        $"Are you sure you want to spend {price} coins to {action}?", yes, no, ba_code
      );
    }

    private void buyWorld(WorldModel world, int price) {
      // Reports the confirmation result for this world: the No path reports false through
      // buyDialog, and the unlock path reports true.
      Act<bool> reportAnalytics = success => analytics.report(
        new AE_WorldUnlockConfirmation(
          world.name, AE_WorldUnlockConfirmation.Method.Coins, success, price
        )
      );
      buyDialog(reportAnalytics, unlockAction: () => {
        world.unlockPermanently();
        reportAnalytics(true);
        // After a permanent unlock the flow goes back to world select and then opens car select,
        // the same route as the rewarded video path.
        sc.backTo(screens.worldSelect.strict);
        sc.goToNextScreen(screens.carSelect.strict.value);
      }, price: price, action: "buy this world");
    }

    private void buyCarUnlockTimerToZero(CarsSkinModel car, Duration timeRemaining, int price, Action unlockCar) {
      buyDialog(success => analytics.report(
        new AE_CarUnlockedByUser(
          success, timeRemaining, price,
          AE_UnlockedByUser.Method.Coins, car.binding.uniqueIdentifier)),
        unlockCar,
        price,
        action: "unlock this car");
    }

    /// <summary>
    /// Charges the part at once with no confirmation; the caller has already checked the balance.
    /// </summary>
    private void buyPart(string uniqueId, int price, Action unlockPart) {
        gameCoins.coins -= price;
        unlockPart();
    }

    protected override void onBillingSupported(
        Option<ISubscriptionHandler> subscriptions,
        ITLPSupportedIAB iab,
        ImmutableArray<WorldModel> wModels,
        LazyVal<UIClickForwarder> noAdsButton
    ) {
      base.onBillingSupported(subscriptions, iab, wModels, noAdsButton);

      // These links are made only once billing is supported, so this class leaves the coin view's
      // buy button and coin button presses unwired before then.
      gameCoinsView.onBuyCoinsClicked.subscribe(tracker, _ => sc.goToNextScreen(buyCoinsScreen.strict));

      buyCoinsScreen.onComplete(s => s.onBecomeActiveObs.subscribe(
        s.gameObject, _ => iab.trackStoreView()
      ));
      
      // A successful purchase adds the pack's total to saved coins, writes them to disk and then
      // calls the purchase's own success callback; a failed or cancelled purchase changes nothing.
      coinButtonPressed.subscribe(tracker, buyingCoins => {
        purchaseItem(sc, useParentalGate, analytics, iab, buyingCoins.iap, screens, dialogFactory).onComplete(
          purchaseSuccessful => {
            if (purchaseSuccessful) {
              gameCoins.savedCoins += buyingCoins.iap.totalAmount;
              gameCoins.saveOnDisk();
              buyingCoins.onSuccess(buyingCoins.iap);
            }
          });
      });
    }

    /// <summary>
    /// Pairs a coin pack with the callback to run after it is bought; two values are equal only
    /// when both the pack and the delegate compare equal.
    /// </summary>
    public struct BuyingCoins : IEquatable<BuyingCoins> {
      public readonly VirtualCurrencyIAP iap;
      public readonly Action<VirtualCurrencyIAP> onSuccess;

      public BuyingCoins(VirtualCurrencyIAP iap, Action<VirtualCurrencyIAP> onSuccess) {
        this.iap = iap;
        this.onSuccess = onSuccess;
      }

      public override string ToString() =>
        $"{nameof(BuyingCoins)}(iap: {iap}, onSuccess: {onSuccess})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // Combines both field hashes by multiply and xor, with a null field adding 0 and
          // overflow wrapping inside unchecked.
          hashCode = (hashCode * 397) ^ (iap != null ? iap.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ (onSuccess != null ? onSuccess.GetHashCode() : 0);
          return hashCode;
        }
      }

      public bool Equals(BuyingCoins other) =>
        Equals(iap, other.iap) &&
        Equals(onSuccess, other.onSuccess);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is BuyingCoins && Equals((BuyingCoins) obj);
      }

      public static bool operator ==(BuyingCoins left, BuyingCoins right) => left.Equals(right);

      public static bool operator !=(BuyingCoins left, BuyingCoins right) => !left.Equals(right);
    }
  }
}

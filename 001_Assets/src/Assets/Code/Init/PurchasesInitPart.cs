/*
 * Wires in-app purchases into the game's screens, along with the unlock and ad state they change.
 * init reacts to the global unlock and ads-disabled flags and hides buy-all buttons at first. It
 * waits for billing support before onBillingSupported shows prices and attaches purchase handlers
 * to each lazily created screen. When a subscription handler is present, initSubscriptions builds
 * a window with three priced plan buttons, an authorize flow behind the parental gate and an
 * "already subscribed" check. Purchases go through the static purchaseItem, which handles the
 * optional parental gate, analytics, the failure dialog and consuming product purchases.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using static Assets.Code.GameType.GameIAPs;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Factories;
using static Assets.Code.Screens.ParentalGateScreen;
using Assets.Code.Screens.Unlock;
using static Assets.Code.Screens.WorldSelectScreen;
using Assets.Code.UI;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using UnityEngine;
using static com.beltelor.TLPLib.Functional.F;

namespace Assets.Code.Init {
  public class PurchasesInitPart {
    readonly PurchasesInitPartArgs args;

    protected ScreensInitPart screensInitPart { get { return args.screensInitPart; } }
    protected Screens.ScreensBinding.Init screens { get { return args.screens; } }
    protected LORVARELAnalytics analytics { get { return args.analytics; } }
    protected Option<ITLPIAB> lorvarelIabOpt { get { return args.lorvarelIab; } }
    protected LazyVal<DialogFactory> dialogFactory { get { return args.dialogFactory; } }

    protected ScreenController sc { get { return screensInitPart.sc; } }
    protected bool useParentalGate { get { return screensInitPart.useParentalGate; } }
    protected IRxRef<WorldModel> selectedWorld { get { return screensInitPart.selectedWorld; } }

    /// <summary>
    /// Screen pushed after a world is bought; car select unless a subclass overrides it.
    /// </summary>
    protected virtual GameUsableScreen afterBuyingWorld {
      get { return screens.carSelect.strict.value; }
    }

    /// <summary>
    /// Collects subscriptions to streams that are not tied to a screen's gameObject.
    /// </summary>
    protected readonly IDisposableTracker tracker = new DisposableTracker();

    public PurchasesInitPart(PurchasesInitPartArgs args) {
      this.args = args;
    }

    public virtual void init() {
      // Only a true value acts, so this never relocks worlds; each emitted true unlocks every
      // world temporarily again.
      args.unlockedFeatures.unlockedAllWorldsAndCars.subscribe(tracker, unlocked => {
        if (unlocked) unlockAllWorlds(args.wModels);
      });

      // Screens load lazily, so each one hides its no-ads option when it completes, and only if it
      // is an ItemUnlockScreen.Init; world select is handled on its own below.
      args.adsDisabled.subscribe(tracker, disabled => {
        if (!disabled) return;
        foreach (var lazySc in screens.allScreens) lazySc.onComplete(screen => {
          foreach (var s in opt(screen as ItemUnlockScreen.Init)) s.disableNoAds();
        });
        screens.worldSelect.onComplete(s => s.disableNoAds());
      });

      // collect passes on only a present inner value, so the callback below receives an unwrapped
      // supported IAB.
      var iabSupportedF = lorvarelIabOpt.map(a =>
        a.billingSupported.collect(iabOpt => iabOpt)
      ).extract();
      iabSupportedF.onComplete(iab => onBillingSupported(args.subscriptions, iab, args.wModels, args.noAds));

      // True only while the global flag is false and some world or car is still locked, rechecked
      // each time the flag emits. Example: flag false, every world unlocked, one car locked, so
      // the result is true.
      var buyAllButtonActive =
        args.unlockedFeatures.unlockedAllWorldsAndCars.map(unlocked => !unlocked && !unlockedEverythingSeparately(args.wModels, args.cModels));
      foreach (var lazySc in screens.allScreens)
      lazySc.onComplete(screen => {
        foreach (var s in opt(screen as IHasBuyWholeGameButton)) {
          // The button stays hidden until billing is supported, then follows buyAllButtonActive
          // for as long as the screen's gameObject lives.
          s.buyAllContentActive = false;

          iabSupportedF.onComplete(_ =>
            buyAllButtonActive.subscribe(s.gameObject, active => s.buyAllContentActive = active)
          );
        }
      });

      // Reports the world selected at click time.
      screens.worldUnlock.onComplete(screen =>
        screen.watchAd.onClick.subscribe(screen.gameObject, _ => 
          analytics.report(new AE_UIButtonClick("Watch Ad", selectedWorld.value.name))
        )
      );
    }

    protected virtual void onBillingSupported(
      Option<ISubscriptionHandler> subscriptions, ITLPSupportedIAB iab,
      ImmutableArray<WorldModel> wModels, LazyVal<UIClickForwarder> noAdsButton
    ) {
      // Runs only when a subscription handler is present.
      foreach (var s in subscriptions) initSubscriptions(s, iab, wModels);

      // The full-game state is read once and shared by every screen's price label.
      var fullGameIAPState = iab.getState(args.iaps.fullGame);
      foreach (var lazySc in screens.allScreens)
      lazySc.onComplete(screen => {
        foreach (var itemUnlockScreen in opt(screen as ItemUnlockScreen.Init))
          itemUnlockScreen.setAllContentPrice(fullGameIAPState);

        // The screen's price flag is read at click time, so buyAllClicked can track a store view
        // when no price was shown.
        foreach (var buyWholeGameScreen in opt(screen as IHasBuyWholeGameButton))
          buyWholeGameScreen.buyAllContent.onClick.subscribe(screen.gameObject, _ => 
            buyAllClicked(iab, buyWholeGameScreen.buyAllContentHasPrice)
          );
      });

      screens.worldUnlock.onComplete(screen => {
        screen.onBecomeActiveObs.subscribe(screen.gameObject, _ => iab.trackStoreView());
        screen.buyOneItem.onClick.subscribe(screen.gameObject, _ => {
          // A click that arrives while the parental gate is the active screen starts no second
          // purchase.
          if (sc.active.value == screens.parentalGate.getOrNull()) return;

          // The world is captured before the asynchronous purchase, so a later change of selection
          // cannot change which world is restored on success.
          var world = selectedWorld.value;
          analytics.report(new AE_UIButtonClick("Buy World", world.name));

          purchaseItem(
            sc, useParentalGate, analytics, iab, world.binding.iapData, 
            args.screens, dialogFactory
          ).onComplete(success => {
            // On success the order matters: the world is reselected, the stack returns to world
            // select, then afterBuyingWorld is pushed on top of it.
            if (success) {
              selectedWorld.value = world;
              sc.backTo(screens.worldSelect.strict);
              sc.goToNextScreen(afterBuyingWorld);
            }
          });
        });
      });

      screens.noAds.onComplete(screen => {
        screen.onBecomeActiveObs.subscribe(screen.gameObject, _ => iab.trackStoreView());

        screen.buyOneItem.onClick.subscribe(screen.gameObject, _ => {
          analytics.report(new AE_UIButtonClick("No-ads-buy", null));
          buyNoAds(sc, useParentalGate, analytics, iab, args.iaps.noAds, screens, dialogFactory);
        });
        // The price is set once, when the screen finishes loading.
        screen.setItemPrice(iab.getState(args.iaps.noAds));
      });

      noAdsButton.onComplete(btn =>
        btn.onClick.subscribe(btn.gameObject, _ => {
          if (sc.active.value == screens.parentalGate.getOrNull()) return;
          analytics.report(new AE_UIButtonClick("No-ads-button", null));
          // While buy-all is offered, the no-ads button opens the no-ads screen; otherwise it buys
          // no-ads directly.
          if (screens.worldUnlock.strict.buyAllContentActive)
            sc.goToNextScreen(screens.noAds.strict);
          else
            buyNoAds(sc, useParentalGate, analytics, iab, args.iaps.noAds, screens, dialogFactory);
        })
      );
    }

    void initSubscriptions(
      ISubscriptionHandler subscriptionHandler, ITLPSupportedIAB iab,
      ImmutableArray<WorldModel> wModels
    ) {
      // Each time the subscription becomes active, every world is unlocked temporarily.
      subscriptionHandler.subscriptionActive.subscribe(tracker, 
        active => { if (active) unlockAllWorlds(wModels); });

      // The window is built only for a current subscriber or when the config enables subscription
      // UI.
      if (
        subscriptionHandler.subscriptionActive.value ||
        screensInitPart.args.gameConfigCommon.subscriptionUIEnabled
      ) { 
        var subs = screensInitPart.initSubscriptions(
          subscriptionHandler.subscriptionActive,
          subscriptionHandler.contactingServer
        );

        // Modifies a subscription window and sets prices on buttons.
        foreach (var tpl in new[] {
          t(args.iaps.subscriptionPlans.plan0, subs.subButton1),
          t(args.iaps.subscriptionPlans.plan1, subs.subButton2),
          t(args.iaps.subscriptionPlans.plan2, subs.subButton3),
        }) {
          var iap = tpl._1;
          var button = tpl._2;
          // The period is set at once; the price text waits for the store price future.
          button.setPeriod(iap.googlePlayBillingPeriod);
          iab.getState(iap).storePrice.onComplete(price => 
            button.setPriceText(price.displayPrice)
          );

          // Passes false for the gate, so these purchases never show it, and the purchase result
          // is not used.
          button.clickForwarder.onClick.subscribe(subs.tracker, _ =>
            purchaseItem(sc, false, analytics, iab, iap, screens, dialogFactory)
          );
        }

        // Start is reported on click, but granted is reported and authorize called only once the
        // parental gate is passed.
        subs.authorizeClicked.subscribe(subs.tracker, _ => {
          analytics.report(new AE_Generic(AE_Generic.Kind.SubscriptionAuthorizationStarted));
          sc.goToNextScreen(
            screens.parentalGate.strict.show(
              delegate {
                analytics.report(new AE_Generic(AE_Generic.Kind.SubscriptionAuthorizationGranted));
                subs.authorize();
              },
              "subscription-authorize"
            )
          );
        });

        subs.alreadySubscribedClicked.subscribe(subs.tracker, _ => {
          var future = subscriptionHandler.checkIfSubscribed();
          future.onComplete(result => {
            // The first argument covers a failed check; the function maps a successful check to
            // the subscriber or no-subscription text.
            var text = result.fold(
              "Could not connect to server.\nCheck your internet connection.",
              subscribed => subscribed ?
                "Congratulations!\nYou are a subscriber." : "No active subscriptions found."
            );
            dialogFactory.strict.createShortInfo(text, "Close", type: Screens.Dialog.ModalDialog.ButtonType.NEGATIVE);
          });
        });
      }
    }

    /// <summary>
    /// Ignores clicks while the gate is active; when the screen showed no price, the store view is
    /// tracked just before purchasing.
    /// </summary>
    protected void buyAllClicked(ITLPSupportedIAB iab, bool priceIsShown) {
      if (sc.active.value == screens.parentalGate.getOrNull()) return;
      analytics.report(new AE_UIButtonClick("Buy All", sc.active.value.analyticsScreenName()));
      var fullGameIAP = args.iaps.fullGame;
      purchaseItem(
        sc, useParentalGate, analytics, iab, fullGameIAP,
        screens, dialogFactory, beforePurchase: () => {
          if (!priceIsShown) iab.trackStoreView();
        }
      );
    }

    #region Static methods

    /// <summary>
    /// iOS always gets init data; Android gets it only when Parts.openiab is set, with the store's
    /// public key; other platforms get none.
    /// </summary>
    public static Option<TLPIAB.InitData> iabOptions(IAP.Store store) {
      switch (Application.platform) {
        case RuntimePlatform.IPhonePlayer:
          return some(new TLPIAB.InitData(Either<TLPIAB.IOSInitData, TLPIAB.AndroidInitData>.left(TLPIAB.IOSInitData.instance)));
        case RuntimePlatform.Android:
          return Parts.openiab
            ? new TLPIAB.InitData(
                Either<TLPIAB.IOSInitData, TLPIAB.AndroidInitData>
                  .right(new TLPIAB.AndroidInitData(store.googlePlayPublicKey))
              ).some()
            : none<TLPIAB.InitData>();
        default: return none<TLPIAB.InitData>();
      }
    }

    static void unlockAllWorlds(ImmutableArray<WorldModel> wModels) {
      foreach (var w in wModels) w.unlockTemporary();
    }

    /// <summary>
    /// True only if every world and every car is unlocked; an empty collection counts as all
    /// unlocked.
    /// </summary>
    static bool unlockedEverythingSeparately(ImmutableArray<WorldModel> wModels, ModelsInitPart.AllCars cModels) =>
      isEveryWorldUnlocked(wModels) && isEveryCarUnlocked(cModels);

    static bool isEveryWorldUnlocked(ImmutableArray<WorldModel> wModels) =>
      wModels.All(w => w.isUnlocked);

    static bool isEveryCarUnlocked(ModelsInitPart.AllCars cModels) =>
      cModels.models.All(c => c.isUnlocked.value);

    /// <summary>
    /// The future completes with true only when the purchase yields a result. With the gate,
    /// nothing is bought until the gate's callback runs. In both branches, analytics is reported
    /// first, then the failure dialog if needed, then the promise is completed, then PRODUCT-type
    /// purchases are consumed.
    /// </summary>
    public static Future<bool> purchaseItem(
      ScreenController sc, bool parentalGate, LORVARELAnalytics analytics, 
      ITLPSupportedIAB iab, IAP iap,
      Screens.ScreensBinding.Init screens, LazyVal<DialogFactory> factory,
      Action beforePurchase = null
    ) {
      return Future.a<bool>(promise => {
        if (parentalGate) {
          sc.goToNextScreen(
            screens.parentalGate.strict.show(
              delegate {
                // beforePurchase runs only after the gate is passed, right before the store call.
                beforePurchase?.Invoke();
                iab.purchase(iap).onComplete(opt => { 
                  analytics.report(new AE_IAPPurchase(iap.uniqueId, opt.isSome));
                  if (opt.isNone) factory.strict.createShortInfo(
                    "Purchase failed\nPlease try again later.", "Close", 
                    type: Screens.Dialog.ModalDialog.ButtonType.NEGATIVE
                  );
                  promise.complete(opt.isSome);
                  if (iap.type == IAP.Type.PRODUCT) 
                    foreach (var purchaseResult in opt)
                      purchaseResult.consume();
                });
              },
              $"purchase-item-{iap.uniqueId}"
            )
          );
        }
        else {
          // The branch without the gate runs the same steps at once.
          beforePurchase?.Invoke();
          iab.purchase(iap).onComplete(opt => { 
            analytics.report(new AE_IAPPurchase(iap.uniqueId, opt.isSome));
              if (opt.isNone) factory.strict.createShortInfo(
                "Purchase failed\nPlease try again later.", "Close", 
                type: Screens.Dialog.ModalDialog.ButtonType.NEGATIVE
              );
            promise.complete(opt.isSome);
            if (iap.type == IAP.Type.PRODUCT)
              foreach (var purchaseResult in opt)
                purchaseResult.consume();
          });
        }
      });
    }

    /// <summary>
    /// On success, userClickedBack leaves the current screen; a failure leaves it open.
    /// </summary>
    public static void buyNoAds(
      ScreenController sc, bool useParentalGate, LORVARELAnalytics analytics, 
      ITLPSupportedIAB iab, NoAdsIAP noAds, Screens.ScreensBinding.Init screens,
      LazyVal<DialogFactory> factory
    ) {
      purchaseItem(sc, useParentalGate, analytics, iab, noAds, screens, factory)
      .onComplete(success => { 
        if (success) sc.userClickedBack();
      });
    }

    #endregion
  }
}

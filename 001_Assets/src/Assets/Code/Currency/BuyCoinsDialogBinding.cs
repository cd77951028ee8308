/*
 * Fills the coin shop dialog from the store's coin IAPs and the rewarded-ad service. Pack buttons
 * are matched to the IAP list by index, and a click becomes a purchase request only after the
 * store future completes. A fully watched video adds coins to the saved total, writes it to disk
 * and then signals coinsForRewardedAdCollected. All subscriptions share one tracker, which Dispose
 * releases before the dialog object is destroyed.
 */
using System.Collections.Immutable;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  /// <summary>
  /// The coin shop dialog: a button for each coin pack the store sells (its coins and price), a button that gives
  /// coins for watching a video, and an optional close button.
  /// </summary>
  public class BuyCoinsDialogBinding : MonoBehaviour {
    [System.Serializable]
    public class CoinPackButton {
      [SerializeField, NotNull] UIClickForwarder _button;
      [SerializeField, NotNull] Text _amount, _price;

      public UIClickForwarder button => _button;
      public Text amount => _amount;
      public Text price => _price;
    }

    [SerializeField, NotNull] Transform _dialog;
    [SerializeField, NotNull] CoinPackButton[] _coinPacks = new CoinPackButton[0];
    [SerializeField, NotNull] UIClickForwarder _watchAd;
    [SerializeField, NotNull] Text _watchAdAmount;
    [SerializeField, CanBeNull] UIClickForwarder _close;

    /// <summary>How many coin packs the dialog has buttons for.</summary>
    public int buyCoinsButtonCount => _coinPacks.Length;

    public class Init : System.IDisposable {
      readonly BuyCoinsDialogBinding backing;
      readonly DisposableTracker tracker = new DisposableTracker();
      readonly Subject<Unit> _coinsForRewardedAdCollected = new Subject<Unit>();

      /// <summary>The coins for a watched video were added to the saved coins.</summary>
      public IObservable<Unit> coinsForRewardedAdCollected => _coinsForRewardedAdCollected;
      public Option<IObservable<Unit>> closeButtonClick => F.opt(backing._close).map(c => c.onClick);

      public Init(
        BuyCoinsDialogBinding backing, IScreen<ScreensEnum> screen, Future<ITLPSupportedIAB> iabSupportedF,
        ImmutableList<VirtualCurrencyIAP> coinIAPs, IObserver<PurchasesInitPartFKRs.BuyingCoins> coinButtonPressed,
        System.Action<VirtualCurrencyIAP> onPurchaseSuccess, IRxVal<bool> adsDisabled, RewardedAds ads,
        GameCoinsModel gameCoins, int coinsToGiveForWatchedRewardedAd
      ) {
        this.backing = backing;
        for (var i = 0; i < backing._coinPacks.Length; i++) {
          var button = backing._coinPacks[i];
          // With 4 buttons and 3 IAPs, i = 3 gives hasPack false, so the fourth button is hidden;
          // IAPs beyond the last button get no button at all.
          var hasPack = i < coinIAPs.Count;
          button.button.gameObject.SetActive(hasPack);
          if (!hasPack) continue;
          var iap = coinIAPs[i];
          button.amount.text = iap.totalAmount.ToString();
          // Cents become dollars with two decimals: 499 cents gives 4.99 and shows as $4.99.
          button.price.text = $"${iap.price.cents / 100f:0.00}";
          button.button.onClick.subscribe(tracker, _ => {
            // Clicks made before the store future completes are dropped, not queued.
            if (iabSupportedF.isCompleted) coinButtonPressed.push(new PurchasesInitPartFKRs.BuyingCoins(iap, onPurchaseSuccess));
          });
        }

        backing._watchAdAmount.text = coinsToGiveForWatchedRewardedAd.ToString();
        // The video button is visible only while a video is ready and ads are not disabled; a
        // change in either value re-evaluates it.
        ads.rewardedAdAvailable.zip(adsDisabled, (available, disabled) => available && !disabled)
          .subscribe(tracker, backing._watchAd.gameObject.SetActive);
        backing._watchAd.onClick.subscribe(tracker, _ => {
          // showRewarded returns an Option, so nothing happens when no video can be shown.
          foreach (var result in ads.showRewarded(screen.analyticsScreenName())) {
            result.videoWatched.onComplete(watched => {
              if (!watched) return;
              // Coins are saved before the event is pushed, so listeners already see the new
              // total.
              gameCoins.savedCoins += coinsToGiveForWatchedRewardedAd;
              gameCoins.saveOnDisk();
              _coinsForRewardedAdCollected.push(F.unit);
            });
          }
        });
      }

      /// <summary>The dialog grows in from nothing.</summary>
      public void playDialogAppearAnimation() {
        backing._dialog.localScale = Vector3.zero;
        // The dialog grows from zero to full size over 0.33 seconds; OutBack overshoots slightly
        // before settling.
        backing._dialog.DOScale(Vector3.one, 0.33f).SetEase(Ease.OutBack);
      }

      public void Dispose() {
        // The Unity bool check skips the destroy when the object is already gone.
        tracker.Dispose();
        if (backing) Destroy(backing.gameObject);
      }
    }
  }
}

/*
 * Runs the coin purchase screen: a dialog offers purchases and rewarded ads, and each grant plays
 * a coin box animation, flies coins to the coin icon, then navigates back. The animation is a
 * future of a future. The outer one completes once the box has grown in, and the shown coin count
 * is then synced to the saved count. The inner one completes once the box has shrunk away, which
 * fires the completion stream and the back event. A flag blocks overlapping animations, and the
 * pending close callback is cancelled when the screen is left.
 */
using System;
using Assets.Code.Currency;
using static Assets.Code.Init.ScreensInitPart;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Coins {
  public class BuyCoinsScreen : ScreenBehaviour {
    [SerializeField, NotNull] CoinTransferBinding coinTransferBinding;
    [SerializeField, NotNull] RectTransform spinningShine;

    public class Init : DefaultScreen, GameUsableScreen, IScreenWithCoinsView {
      readonly BuyCoinsScreen backing;
      readonly Audio coinCollectSound;
      readonly Vector3 iconPosition;
      /// <summary>
      /// Fires once per finished coin animation, right before the screen requests going back;
      /// InitEphemeral listens to it.
      /// </summary>
      readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> coinsAnimationCompleted;
      bool animationRunning;
      readonly BuyCoinsDialogBinding.Init buyCoinsDialogInit;

      public void Dispose() {}

      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.some<IScreenWithCoinsView>(this);

      public Init(
        BuyCoinsScreen backing,
        BuyCoinsDialog createBuyCoinsDialog, Audio coinCollectSound,
        com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, GameCoinsModel gameCoins, Vector3 iconPosition,
        GameObjectPool<GameObject> coinPool,
        Sprite gameCoinSprite
      ) : base(ScreensEnum.BuyCoins, null) {
        this.backing = backing;
        this.coinCollectSound = coinCollectSound;
        this.iconPosition = iconPosition;

        var _coinsAnimationCompleted = new Subject<Unit>();
        coinsAnimationCompleted = _coinsAnimationCompleted;

        // Shared by the purchase and rewarded-ad paths; the close callback is kept in sub so
        // onLeave can cancel it if the screen is left before the box closes.
        Action<int> animateCoinsAndClose = amount =>
          animateCoins(amount, coinPool).onComplete(boxClosedF => {
            gameCoins.viewCoins = gameCoins.savedCoins;
            sub = boxClosedF.onCompleteCancellable(_ => {
              _coinsAnimationCompleted.push(F.unit);
              eventStream.push(ScreenEventBackClicked.default_);
            });
          });

        buyCoinsDialogInit = 
          createBuyCoinsDialog(this, backing.transform, iap => animateCoinsAndClose(iap.totalAmount));
        buyCoinsDialogInit.coinsForRewardedAdCollected.subscribe(
          backing.gameObject, _ => animateCoinsAndClose(gameCoins.savedCoins - gameCoins.viewCoins)
        );
        foreach (com.beltelor.TLPLib.Reactive.IObservable<Unit> onClick in buyCoinsDialogInit.closeButtonClick)
          onClick.subscribe(backing.gameObject, _ => eventStream.push(ScreenEventBackClicked.default_));

        // Makes the coin box the last child of its parent, so it draws above its siblings.
        backing.coinTransferBinding.transform.SetAsLastSibling();
        backing.coinTransferBinding.coinImage.sprite = gameCoinSprite;
      }

      IDisposable sub = F.emptyDisposable;
      public override void onEnter() {
        base.onEnter();
        // The coin box stays hidden until animateCoins activates it.
        backing.coinTransferBinding.gameObject.SetActive(false);
        
        buyCoinsDialogInit.playDialogAppearAnimation();
      }

      public override void onLeave() {
        sub.Dispose();
        base.onLeave();
      }

      Future<Future<Unit>> animateCoins(int amount, GameObjectPool<GameObject> coinPool) {
        // A second call while one runs logs an error and returns already completed futures, so the
        // caller syncs the coins and closes at once.
        if (animationRunning) {
          Log.d.error($"{nameof(BuyCoinsScreen)}#{nameof(animateCoins)}: Can't run two animations at once!");
          return Future.successful(Future.successful(F.unit));
        }

        animationRunning = true;
        backing.coinTransferBinding.gameObject.SetActive(true);

        var currencyCurrent = RxRef.a(amount);
        var textUpdateSub = currencyCurrent.subscribe(NoOpDisposableTracker.instance, v => backing.coinTransferBinding.amount.text = v.ToString());

        return Future<Future<Unit>>.async(boxOpened => {
          // From() grows the box from 0.11 of its size up to its current scale over 0.75 s.
          backing.coinTransferBinding.transform.DOScale(Vector3.one * 0.11f, 0.75f).From().OnComplete(() => {
            boxOpened.complete(Future<Unit>.async(boxClosed => {
              var animationDuration = 2.seconds();
              CoinTransferAnimation.spawnNewCoins(
                15, animationDuration,
                coinCollectSound.some(),
                backing.transform, coinPool,
                () => iconPosition
              );

              var transferAnimationF =
                Future.fromCoroutine(GameCoinsView.tweenCoins(currencyCurrent, 0, animationDuration));

              // Turns the shine one degree per frame for as long as the counter tween is still
              // running.
              ASync.EveryFrame(() => {
                backing.spinningShine.Rotate(0, 0, 1);
                return !transferAnimationF.isCompleted;
              });
              transferAnimationF.onComplete(_ => {
                textUpdateSub.unsubscribe();
                backing.coinTransferBinding.transform.DOScale(Vector3.zero, 0.25f).OnComplete(() => {
                  // Restores full scale so the next From() tween grows back to size one instead of
                  // zero.
                  backing.coinTransferBinding.transform.localScale = Vector3.one;
                  animationRunning = false;
                  boxClosed.complete(F.unit);
                });
              });
            }));
          });
        });
      }

      public override GameObject gameObject => backing.gameObject;
      public IRxVal<bool> coinsViewEnabled => RxVal.cached(true);

      public class InitEphemeral : ForwardedScreen<Init>, GameUsableScreen {
        readonly Action runOnDispose;

        public Option<IScreenWithCoinsView> asScreenWithCoinsView => backing.asScreenWithCoinsView;

        public InitEphemeral(Init backing, Action runOnDispose, Action afterPurchase) : base(backing) {
          this.runOnDispose = runOnDispose;
          // Calls afterPurchase on the first completed coin animation only, tied to the screen
          // object's lifetime.
          backing.coinsAnimationCompleted.subscribeForOneEvent(
            backing.gameObject.asDisposableTracker(), _ => afterPurchase()
          );
        }

        public void Dispose() => runOnDispose();
      }
    }
  }
}

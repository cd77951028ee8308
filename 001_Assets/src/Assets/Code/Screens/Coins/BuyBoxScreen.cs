/*
 * Shows the surprise-box purchase popup and reports its clicks as screen events. BuyBoxScreen is
 * the Unity component that holds the serialized UI binding. Init wraps it as a screen and wires
 * the buy and close buttons once in its constructor. After that, showAnimated opens the popup and
 * the close button runs hideAnimated, and both button paths push into the same event stream. The
 * two static helpers open coin-shortage dialogs and return the player's answer as a Future.
 */
using Assets.Code.Currency;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Coins {
  public class BuyBoxScreen : ScreenBehaviour {
    /// <summary>
    /// Serialized in the Unity inspector; every UI element Init touches is reached through this
    /// binding.
    /// </summary>
    [SerializeField] private BuySupriseBoxBinding buySupriseBoxBinding;

    private BuyBoxScreen() {
    }

    public class Init : DefaultScreen, GameUsableScreen, IScreenWithCoinsView {
      private readonly BuyBoxScreen backing;
      private readonly int lotteryBoxPrice;
      public override GameObject gameObject { get { return backing.gameObject; } }
      private readonly Transform stopAnimationPosition;
      private readonly IObserver<ScreenEvent> eventStream;

      public void Dispose() {
      }

      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.some((IScreenWithCoinsView)this);

      public Init(BuyBoxScreen backing, int lotteryBoxPrice, IObserver<ScreenEvent> eventStream) : base(ScreensEnum.BuyBox, null) {
        this.backing = backing;
        this.lotteryBoxPrice = lotteryBoxPrice;
        this.eventStream = eventStream;

        // Wired once here, so each click pushes the same singleton event for as long as the
        // subscription lives.
        buyBoxButton.onClick.subscribe(gameObject, _ => eventStream.push(ScreenEventBuyBoxClicked.instance));
        backing.buySupriseBoxBinding.boxPriceText.text = this.lotteryBoxPrice.ToString();
        backing.buySupriseBoxBinding.gameObject.SetActive(false);
        backing.buySupriseBoxBinding.delayStuff.SetActive(false);

        stopAnimationPosition = backing.buySupriseBoxBinding.boxGameObject.transform;
        backing.buySupriseBoxBinding.closeButton.onClick.subscribe(gameObject, _=> hideAnimated());
      }

      /// <summary>
      /// True only from the end of the show scale tween, which enables delayStuff, until the end of
      /// hideAnimated, which disables it; showAnimated also clears it when it starts.
      /// </summary>
      public bool isActive => backing.buySupriseBoxBinding.delayStuff.activeSelf;
      private UIClickForwarder buyBoxButton => backing.buySupriseBoxBinding.buyBoxButton;
      public void showAnimated(Transform startAnimationPositionParam, bool isNextBoxFree) {
        backing.buySupriseBoxBinding.gameObject.SetActive(true);
        // With a price of 150 the label reads "150"; when the next box is free it reads "Free!"
        // instead.
        backing.buySupriseBoxBinding.boxPriceText.text = isNextBoxFree
          ? "Free!"
          : lotteryBoxPrice.ToString();
        backing.buySupriseBoxBinding.delayStuff.gameObject.SetActive(false);
        backing.buySupriseBoxBinding.boxGameObject.transform.localPosition = stopAnimationPosition.localPosition;
        // DOTween's From() tweens from the given value to the current one, so the scale is reset
        // to one here to make the box end at full size.
        backing.buySupriseBoxBinding.boxGameObject.transform.localScale = Vector3.one;
        // Over one second the box travels from the start transform's local position back to where
        // it currently is.
        backing.buySupriseBoxBinding.boxGameObject.transform.DOLocalMove(startAnimationPositionParam.localPosition, 1f).From();

        // Grows from 0.11 to full scale in step with the move; delayStuff is enabled only once the
        // growth completes.
        backing.buySupriseBoxBinding.boxGameObject.transform.DOScale(Vector3.one * 0.110f, 1f).From()
          .OnComplete(() => { backing.buySupriseBoxBinding.delayStuff.gameObject.SetActive(true); });
      }

      /// <summary>
      /// Shrinks the whole popup to zero in 0.25 seconds, then hides it and sets its scale back to
      /// one. showAnimated resets only the box's scale, so without that step the popup would reopen
      /// at zero size. The Back event is pushed only after this cleanup.
      /// </summary>
      private void hideAnimated() {

        var animationTime = 0.25f;

        backing.buySupriseBoxBinding.transform.DOScale(Vector3.zero, animationTime).OnComplete(() => {
          backing.buySupriseBoxBinding.gameObject.SetActive(false);

          backing.buySupriseBoxBinding.delayStuff.gameObject.SetActive(false);
          backing.buySupriseBoxBinding.transform.localScale = Vector3.one;
          eventStream.push(ScreenEventBackClicked.default_);
        });

      }

      public IRxVal<bool> coinsViewEnabled => RxVal.cached<bool>(true);
    }

    
    /// <summary>
    /// The future completes with true on Yes and false on No.
    /// </summary>
    public static Future<bool> notEnoughCoinsDialog(DialogFactory dialogFactory) {
      Promise<bool> promise;
      var future = Future<bool>.async(out promise);
      var yesPositive = new ModalDialog.ButtonData(
        new ModalDialog.ButtonCommonData("Yes", ModalDialog.ButtonType.POSITIVE),
        new ModalDialog.BA_Code(() => promise.complete(true))
      );
      var noNegative = new ModalDialog.ButtonData(
        new ModalDialog.ButtonCommonData("No", ModalDialog.ButtonType.NEGATIVE),
        new ModalDialog.BA_Code(() => promise.complete(false))
      );
      dialogFactory.createQuestion(
        "Not enough coins.\nDo you want to buy more?",
        yesPositive, noNegative, null, true
      );
      return future;
    }

    public static Future<bool> notEnoughCoinsInfo(DialogFactory dialogFactory) {
      Promise<bool> promise;
      var future = Future<bool>.async(out promise);
      // Also passed to ModalDialog.run as the close action, so a back press completes the future
      // with true just as the Close button does.
      var closeAction = new ModalDialog.BA_Code(()=> { promise.complete(true); });
      var closeButtonData = new ModalDialog.ButtonData(new ModalDialog.ButtonCommonData("Close", ModalDialog.ButtonType.POSITIVE),
        closeAction);
      // A These holding only the close button, in its first slot.
      var buttons = F.thiz<ModalDialog.ButtonData, ModalDialog.ButtonData>(closeButtonData);

      ModalDialog.run("Not enough coins.", buttons, dialogFactory.pool, closeAction);
      return future;
    }

  }
}

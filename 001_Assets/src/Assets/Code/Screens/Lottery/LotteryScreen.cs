using System.Linq;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Lottery {
  /// <summary>
  /// The surprise boxes: a box bought (or a free one) opens one of the boxes, which gives a car of the world that the
  /// player has not unlocked yet (or gives back what was paid for the box when there is none). After that, each other box can be opened for
  /// the price of an additional car.
  /// </summary>
  public class LotteryScreen : ScreenBehaviour {
    [SerializeField, NotNull] LotteryBoxBinding[] _boxes = new LotteryBoxBinding[0];
    [SerializeField, NotNull] UIClickForwarder _back;
    [SerializeField, NotNull] GameObject _additionalOffer;
    [SerializeField, NotNull] Text _additionalPrice;

    public class Init : DefaultScreen, GameUsableScreen, IScreenWithCoinsView {
      readonly LotteryScreen backing;
      readonly GameCoinsModel gameCoins;
      readonly GameFreeBoxesModel freeBoxes;
      readonly CoinsSettings.Lottery lottery;
      readonly IObserver<ScreenEvent> eventStream;
      readonly IRxVal<WorldModel> selectedWorld;
      readonly CarMaterialFactory carMaterialFactory;
      readonly DisposableTracker tracker = new DisposableTracker();
      bool boxPaidFor;
      /// <summary>Gives back what was paid for the box to open (when it has no car to give).</summary>
      System.Action refund = () => { };

      public override GameObject gameObject => backing.gameObject;
      public IRxVal<bool> coinsViewEnabled => RxVal.cached(true);
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.some<IScreenWithCoinsView>(this);

      public Init(
        LotteryScreen backing, GameCoinsModel gameCoins, GameCoinsView.Init gameCoinsView, CoinsSettings.Lottery lottery,
        GameFreeBoxesModel freeBoxes, IObserver<ScreenEvent> eventStream, IRxVal<WorldModel> selectedWorld,
        CarMaterialFactory carMaterialFactory
      ) : base(ScreensEnum.Lottery) {
        this.backing = backing;
        this.gameCoins = gameCoins;
        this.lottery = lottery;
        this.freeBoxes = freeBoxes;
        this.eventStream = eventStream;
        this.selectedWorld = selectedWorld;
        this.carMaterialFactory = carMaterialFactory;

        backing._additionalPrice.text = lottery.additionalCarPrice.ToString();
        backing._back.onClick.subscribe(tracker, _ => eventStream.push(ScreenEventBackClicked.default_));
        foreach (var box in backing._boxes) box.box.uiClick().subscribe(tracker, _ => boxClicked(box));
      }

      /// <summary>Pays for a box (a free one first, else coins) and closes all the boxes, one of them to be opened.</summary>
      public void play() {
        var free = freeBoxes.isFreeBoxAvailable;
        if (free) freeBoxes.boxes -= 1;
        else gameCoins.coins -= lottery.boxPrice;
        gameCoins.saveOnDisk();
        boxPaidFor = true;
        refund = free ? () => freeBoxes.boxes += 1 : (System.Action) (() => gameCoins.coins += lottery.boxPrice);
        backing._additionalOffer.SetActive(false);
        foreach (var box in backing._boxes) {
          box.opened = false;
          box.box.SetActive(true);
          box.carButton.gameObject.SetActive(false);
          box.spinningShine.gameObject.SetActive(false);
          box.glitter.Stop();
          box.boxShake.DORestart();
        }
      }

      void boxClicked(LotteryBoxBinding box) {
        if (box.opened) return;
        if (!boxPaidFor) {
          if (gameCoins.coins < lottery.additionalCarPrice) {
            eventStream.push(ScreenEventNeedMoreCoins.instance);
            return;
          }
          gameCoins.coins -= lottery.additionalCarPrice;
          gameCoins.saveOnDisk();
          refund = () => gameCoins.coins += lottery.additionalCarPrice;
        }
        boxPaidFor = false;
        open(box);
      }

      void open(LotteryBoxBinding box) {
        var refund = this.refund;
        box.opened = true;
        box.boxShake.DOPause();
        box.boxDoTween.DORestart();
        box.openingFlash.Play();
        box.openingFlashBang.Play();
        ASync.WithDelay(box.boxDoTween.duration + box.boxDoTween.delay, () => {
          box.box.SetActive(false);
          box.spinningShine.gameObject.SetActive(true);
          box.glitter.Play();
          var carOpt = selectedWorld.value.carsSkinModelsWithoutDefaultCars.Where(c => !c.isUnlocked.value).ToArray().random();
          foreach (var car in carOpt) {
            car.unlockPermanently();
            box.carButton.gameObject.SetActive(true);
            box.carButton.setModel(car, carMaterialFactory);
            box.carButton.showCarSprite.value = true;
          }
          if (carOpt.isNone) refund();
          backing._additionalOffer.SetActive(backing._boxes.Any(b => !b.opened) && carOpt.isSome);
        }); // on the library's script: the box is paid for, its result follows whatever screen comes next
      }

      public override void disable() {
        foreach (var box in backing._boxes) box.carButton.showCarSprite.value = false;
        base.disable();
      }

      /// <summary>The screen is made once and shown again after the screen controller disposes it (on leaving the
      /// history): it keeps what it subscribed to.</summary>
      public void Dispose() { }
    }
  }
}

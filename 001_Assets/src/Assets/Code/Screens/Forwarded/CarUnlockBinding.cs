using System;
using Assets.Code.Cars.Customizable;
using Assets.Code.Models;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// The car unlock slot, the last page of the car select: the next car to unlock behind a lock, the time until it
  /// is free, and ways to have it now: coins (the price falls as the time runs out), a video, or the whole game.
  /// Once the time is up, the lock opens with a tap.
  /// </summary>
  public class CarUnlockBinding : MonoBehaviour {
    [SerializeField, NotNull] CarSpritesDisplay _nextUnlockableCar;
    [SerializeField, NotNull] Transform _lock;
    [SerializeField, NotNull] UIClickForwarder _unlock, _buyWithCoins, _watchVideo, _unlockAll;
    [SerializeField, NotNull] Text _timer, _coinPrice;
    [SerializeField, NotNull] GameObject _waiting, _noCarsLeft;
    [SerializeField, NotNull] GameObject[] _fingerAnimations = new GameObject[0];

    /// <summary>The lock opens and the car grows to its place.</summary>
    public Sequence playUnlockAnimation() =>
      DOTween.Sequence()
        .Append(_lock.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InQuad))
        .Append(_nextUnlockableCar.transform.DOScale(Vector3.one * 1.3f, 0.3f))
        .Append(_nextUnlockableCar.transform.DOScale(Vector3.one, 0.3f));

    /// <summary>The slot, with its next car, pops in.</summary>
    public Sequence playAppear() =>
      DOTween.Sequence()
        .AppendCallback(() => {
          _lock.localScale = Vector3.one;
          transform.localScale = Vector3.zero;
        })
        .Append(transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack));

    public class Init : IDisposable {
      public readonly CarUnlockBinding backing;
      readonly DisposableTracker tracker = new DisposableTracker();
      readonly IRxVal<Option<DateTime>> availableAt;
      readonly Fn<Duration, int> priceFor;
      readonly com.beltelor.TLPLib.Concurrent.Coroutine clock;

      public CarSpritesDisplay nextUnlockableCar => backing._nextUnlockableCar;
      public UIClickForwarder buyWithCoins => backing._buyWithCoins;
      public UIClickForwarder watchVideo => backing._watchVideo;
      public UIClickForwarder unlockAll => backing._unlockAll;
      /// <summary>A tap on the open lock, once the car is free.</summary>
      public com.beltelor.TLPLib.Reactive.IObservable<Unit> unlockClicked => backing._unlock.onClick.filter(_ => isFree);

      bool isFree => availableAt.value.exists(at => at <= DateTime.Now);

      public Init(
        CarUnlockBinding backing, IRxVal<Option<CarsSkinModel>> unlockableCar, IRxVal<Option<DateTime>> availableAt,
        IRxVal<bool> rewardedAdAvailable, Fn<Duration, int> priceFor,
        Option<CarSelectScreen.GreedyGameCarSelectData> ggPromotionData, CarMaterialFactory carMaterialFactory
      ) {
        this.backing = backing;
        this.availableAt = availableAt;
        this.priceFor = priceFor;
        setActiveFingerAnimations(false);
        unlockableCar.subscribe(tracker, carOpt => {
          backing._noCarsLeft.SetActive(carOpt.isNone);
          backing._nextUnlockableCar.gameObject.SetActive(carOpt.isSome);
          foreach (var car in carOpt) backing._nextUnlockableCar.setModel(car, carMaterialFactory);
        });
        rewardedAdAvailable.zip(availableAt, (ad, at) => ad && at.isSome)
          .subscribe(tracker, show => backing._watchVideo.gameObject.SetActive(show && !isFree));
        availableAt.subscribe(tracker, _ => refresh());
        clock = ASync.EveryXSeconds(1, () => {
          refresh();
          return (bool) backing;
        });
      }

      /// <summary>Shows the time left and the price now, or the open lock once the car is free.</summary>
      void refresh() {
        var waitingFor = availableAt.value.map(at => at - DateTime.Now).filter(left => left > TimeSpan.Zero);
        var free = availableAt.value.isSome && waitingFor.isNone;
        backing._waiting.SetActive(waitingFor.isSome);
        backing._unlock.gameObject.SetActive(free);
        backing._buyWithCoins.gameObject.SetActive(waitingFor.isSome);
        if (free) backing._watchVideo.gameObject.SetActive(false);
        foreach (var left in waitingFor) {
          backing._timer.text = $"{(int) left.TotalHours}:{left.Minutes:D2}:{left.Seconds:D2}";
          backing._coinPrice.text = priceFor(new Duration((int) left.TotalMilliseconds)).ToString();
        }
      }

      /// <summary>Fingers point at the lock (the first, free unlock).</summary>
      public void setActiveFingerAnimations(bool active) {
        foreach (var finger in backing._fingerAnimations) finger.SetActive(active);
      }

      public void Dispose() {
        clock.stop();
        tracker.Dispose();
      }
    }
  }
}

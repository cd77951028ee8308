using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  /// <summary>The offer made when the car is lost: watch a rewarded video to drive on from the last revive point.</summary>
  public class RevivePopupBinding : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder _watchAd;
    [SerializeField, NotNull] UIClickForwarder _close;

    public class Init {
      const string ANALYTICS_SCREEN_NAME = "Revive";

      readonly RevivePopupBinding backing;
      readonly RewardedAds ads;
      // Set while the offer is open: completed with whether the player is revived.
      Option<Promise<bool>> answer = Option<Promise<bool>>.None;

      public Init(RevivePopupBinding backing, RewardedAds ads) {
        this.backing = backing;
        this.ads = ads;
        backing._watchAd.onClick.subscribe(backing.gameObject, _ => watchAd());
        backing._close.onClick.subscribe(backing.gameObject, _ => complete(false));
      }

      public void setActive(bool active) => backing.gameObject.SetActive(active);

      /// <summary>Shows the offer; None (nothing shown) while no rewarded video is ready or the offer is open.</summary>
      public Option<Future<bool>> showPopup() {
        if (answer.isSome || !ads.rewardedAdAvailable.value) return Option<Future<bool>>.None;
        var revived = Future.async(out Promise<bool> promise);
        answer = promise.some();
        setActive(true);
        return revived.some();
      }

      /// <summary>Back declines an open offer.</summary>
      public bool handleBack() {
        if (answer.isNone) return false;
        complete(false);
        return true;
      }

      void watchAd() {
        if (answer.isNone) return;
        if (ads.showRewarded(ANALYTICS_SCREEN_NAME).valueOut(out var ad)) {
          setActive(false);
          ad.videoWatched.onComplete(complete);
        }
        else complete(false);
      }

      void complete(bool revived) {
        foreach (var promise in answer) {
          answer = Option<Promise<bool>>.None;
          setActive(false);
          promise.complete(revived);
        }
      }
    }
  }
}

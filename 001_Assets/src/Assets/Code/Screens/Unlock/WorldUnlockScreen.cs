using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Unlock {
  /// <summary>
  /// Unlocking the selected world: for a while by watching a video, for good by buying it (in the store or, where
  /// the game has coins, with coins), or with the whole game.
  /// </summary>
  public class WorldUnlockScreen : ItemUnlockScreen {
    [SerializeField, NotNull] Text _worldName;
    [SerializeField, NotNull] Image _worldImage;
    [SerializeField, NotNull] UIClickForwarder _watchAd;
    [SerializeField, NotNull] UIClickForwarder _buyWithCoins;
    [SerializeField, NotNull] Text _coinPrice;

    public new class Init : ItemUnlockScreen.Init {
      readonly WorldUnlockScreen backing;
      readonly RewardedAds ads;
      readonly IRxVal<WorldModel> selectedWorld;
      readonly DisposableTracker tracker = new DisposableTracker();
      readonly Subject<Unit> _watchedIncentivized = new Subject<Unit>();

      public UIClickForwarder watchAd => backing._watchAd;
      /// <summary>Hidden unless the game sells worlds for coins.</summary>
      public UIClickForwarder buyWithCoins => backing._buyWithCoins;
      public Text coinPrice => backing._coinPrice;
      /// <summary>The player watched a video to the end to unlock the world for a while.</summary>
      public IObservable<Unit> watchedIncentivized => _watchedIncentivized;

      /// <summary>Whether any way of unlocking the world can be used now.</summary>
      public bool hasActiveButtons =>
        ads.rewardedAdAvailable.value || buyOneItem.gameObject.activeSelf || buyWithCoins.gameObject.activeSelf
        || buyAllContentActive;

      public Init(
        WorldUnlockScreen backing, RewardedAds ads, LORVARELAnalytics analytics, IRxVal<WorldModel> selectedWorld
      ) : base(backing, ScreensEnum.WorldUnlock) {
        this.backing = backing;
        this.ads = ads;
        this.selectedWorld = selectedWorld;
        backing._buyWithCoins.gameObject.SetActive(false);
        ads.rewardedAdAvailable.subscribe(tracker, backing._watchAd.gameObject.SetActive);
        selectedWorld.subscribe(tracker, world => {
          backing._worldName.text = world.binding.iapData.defaultLanguageListing.title;
          backing._worldImage.sprite = world.binding.worldButton;
          buyOneItem.gameObject.SetActive(world.purchaseInfoOpt.isSome);
          foreach (var state in world.purchaseInfoOpt) setItemPrice(state);
        });
        backing._watchAd.onClick.subscribe(tracker, _ => {
          foreach (var result in ads.showRewarded(this.analyticsScreenName()))
            result.videoWatched.onComplete(watched => {
              if (watched) _watchedIncentivized.push(F.unit);
            });
        });
      }

      /// <summary>The screen is made once and shown again after the screen controller disposes it (on leaving the
      /// history): it keeps what it subscribed to.</summary>
      public override void Dispose() { }
    }
  }
}

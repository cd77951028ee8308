// Stand-in for GoogleMobileAds.Api.RewardBasedVideoAd: the one rewarded-video ad object; each load names its ad
// unit; a video watched to its end earns that unit's reward (OnAdRewarded), before the player closes it.
using System;
using GoogleMobileAds.StandIn;

namespace GoogleMobileAds.Api {
  public class RewardBasedVideoAd : LoadableAd {
    static bool changed;
    /// <summary>The maker's change to the plugin: rewarded videos raise their events on the engine's Update.</summary>
    public static void LORVARELChanges() => changed = true;
    protected override bool eventsInUpdate => changed;

    static RewardBasedVideoAd instance;
    public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

    internal static void reset() {
      changed = false;
      instance = null;
    }

    public event EventHandler<Reward> OnAdRewarded;
    string loadedAdUnitId;

    RewardBasedVideoAd() { }

    public void LoadAd(AdRequest request, string adUnitId) {
      loadedAdUnitId = adUnitId;
      load(adUnitId, request);
    }

    public void Show() => showFullScreen();

    internal override void watchedToEnd() {
      var reward = AdMobServer.rewardOf(loadedAdUnitId);
      raise(() => OnAdRewarded?.Invoke(this, reward));
    }
  }
}

// The stand-in's own base of the plugin's ads (not a plugin API): what BannerView, InterstitialAd and
// RewardBasedVideoAd share. A load asks the stand-in network (AdMobServer), which fills it only from the ads a test
// stocked; the answer and the ad's later events are raised at once, as the SDK raises them, or, once the maker's
// LORVARELChanges() is applied to the ad kind, on the engine's next Update through MobileAdsEventExecutor.
using System;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.StandIn {
  public abstract class LoadableAd {
    public event EventHandler<EventArgs> OnAdLoaded;
    public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
    public event EventHandler<EventArgs> OnAdOpening;
    public event EventHandler<EventArgs> OnAdClosed;
    public event EventHandler<EventArgs> OnAdLeavingApplication;

    protected bool loaded, destroyed;

    /// <summary>Whether the maker's changes make this kind of ad raise its events on the engine's Update.</summary>
    protected abstract bool eventsInUpdate { get; }

    public bool IsLoaded() => loaded;

    public void Destroy() {
      destroyed = true;
      loaded = false;
    }

    protected void load(string adUnitId, AdRequest request) {
      if (destroyed) return;
      if (AdMobServer.take(adUnitId, request)) {
        loaded = true;
        raise(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));
      }
      else raise(() => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" }));
    }

    /// <summary>A loaded full-screen ad takes the screen; it is used up.</summary>
    protected void showFullScreen() {
      if (!loaded || destroyed) return;
      loaded = false;
      AdMobServer.onScreen = this;
      raise(() => OnAdOpening?.Invoke(this, EventArgs.Empty));
    }

    internal virtual void watchedToEnd() { }
    internal void clicked() => raise(() => OnAdLeavingApplication?.Invoke(this, EventArgs.Empty));
    internal void closed() => raise(() => OnAdClosed?.Invoke(this, EventArgs.Empty));

    protected void raise(Action raiseEvent) {
      if (eventsInUpdate) MobileAdsEventExecutor.ExecuteInUpdate(raiseEvent);
      else raiseEvent();
    }
  }
}

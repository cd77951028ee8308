// Replacement of the framework's RewardedFns: a network's rewarded videos. One is available once the network says it
// loaded an ad, until it says a load failed or the ad is shown; showing gives whether the player earned the reward.
using System;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class RewardedFns {
    public readonly AdNetwork network;
    readonly Action _load;
    readonly Fn<Future<bool>> _show;
    public readonly Option<CheckIfHasAdNow> onAboutToShowAd;
    readonly IRxRef<bool> _available = RxRef.a(false);
    public IRxVal<bool> available => _available;

    public RewardedFns(
      AdNetwork network, Action load, Fn<Future<bool>> show,
      com.beltelor.TLPLib.Reactive.IObservable<AdNetworkProviderHelpers.CacheResult> onAvailabilityChange, Option<CheckIfHasAdNow> onAboutToShowAd
    ) {
      this.network = network;
      _load = load;
      _show = show;
      this.onAboutToShowAd = onAboutToShowAd;
      onAvailabilityChange.subscribe(NoOpDisposableTracker.instance,
        result => _available.value = result == AdNetworkProviderHelpers.CacheResult.Ad);
    }

    public void load() => _load();

    /// <summary>None when there is no ad to show; else the ad is shown and used up, and the future completes with
    /// whether the player earned the reward.</summary>
    public Option<Future<bool>> show() {
      if (!_available.value || onAboutToShowAd.exists(hasAd => !hasAd())) return Option<Future<bool>>.None;
      _available.value = false;
      return F.some(_show());
    }
  }
}

// Replacement of the framework's BannerFns: a network's banner: load it, show it, hide it; it is available once the
// network says it loaded an ad, until it says a load failed.
using System;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class BannerFns {
    public readonly AdNetwork network;
    readonly Action _load, _show, _hide;
    public readonly Option<CheckIfHasAdNow> onAboutToShowAd;
    readonly IRxRef<bool> _available = RxRef.a(false);
    public IRxVal<bool> available => _available;

    public BannerFns(
      AdNetwork network, Action load, Action show, Action hide,
      com.beltelor.TLPLib.Reactive.IObservable<AdNetworkProviderHelpers.CacheResult> onAvailabilityChange, Option<CheckIfHasAdNow> onAboutToShowAd
    ) {
      this.network = network;
      _load = load;
      _show = show;
      _hide = hide;
      this.onAboutToShowAd = onAboutToShowAd;
      onAvailabilityChange.subscribe(NoOpDisposableTracker.instance,
        result => _available.value = result == AdNetworkProviderHelpers.CacheResult.Ad);
    }

    public void load() => _load();
    public void show() => _show();
    public void hide() => _hide();
  }
}

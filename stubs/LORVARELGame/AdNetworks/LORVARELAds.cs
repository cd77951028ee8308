// Replacement of the framework's LORVARELAds: the ads subsystem over the networks that run on this platform. It
// asks each network for a rewarded video at start, after each one is shown, and every 30 s while it has none; a
// video is available when some network has one, and shown from the first network that has. Interstitials are loaded
// the same way and shown from the first network that has one; a banner is shown from the first network whose banner
// has loaded. The mode says what may be shown: everything (Default), only rewarded videos the player asks for
// (UpsellVideosWithTimeout) or no ads at all (NoAds). No network offers its offerwall unless a test's own call says
// one does (offerwallOffered); the game then shows it from its own button, and each opening is counted.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class LORVARELAds : RewardedAds {
    const float RETRY_SECONDS = 30;

    readonly ImmutableArray<AdNetworkProvider> providers;
    readonly Dictionary<AdNetworkProvider, BannerFns> banners = new Dictionary<AdNetworkProvider, BannerFns>();
    readonly Dictionary<AdNetworkProvider, ShowInterstitialFn> interstitials =
      new Dictionary<AdNetworkProvider, ShowInterstitialFn>();
    readonly IRxRef<Option<AdNetwork>> _bannerShowing = RxRef.a(Option<AdNetwork>.None);

    public IRxVal<bool> rewardedAdAvailable { get; }
    public readonly IRxRef<OperationMode> mode = RxRef.a(OperationMode.Default);
    /// <summary>The signals of all the networks: each holds while any network gives it.</summary>
    public readonly AdNetworkSignals signals;
    /// <summary>The network whose banner is on the screen.</summary>
    public IRxVal<Option<AdNetwork>> bannerShowing => _bannerShowing;
    /// <summary>Stand-in only: the network that offers its offerwall, if any, and how many times it was opened.</summary>
    public static Option<AdNetwork> offerwallOffered = Option<AdNetwork>.None;
    public static int offerwallShows;
    public readonly Option<LazyVal<LorvarelOfferwall>> offerwall = offerwallOffered.map(network => F.lazy(() => new LorvarelOfferwall(
      new GameHandledOfferwallFns(network, RxRef.a(true), () => offerwallShows++), new OfferwallMoreExpensiveThanBanner(false)
    )));

    public LORVARELAds(IEnumerable<AdNetworkProvider.IFactory> factories, AdNetworkProvider.InitData initData) {
      providers = factories.SelectMany(factory => factory.create(initData)).ToImmutableArray();
      rewardedAdAvailable = RxValOps.anyOf(providers.Select(p => p.rewarded.available));
      signals = AdNetworkSignals.all(providers.Select(p => p.signals));
      foreach (var provider in providers) {
        ASync.StartCoroutine(keepLoaded(provider.rewarded));
        var p = provider;
        provider.interstitials.init.statuses.subscribe(NoOpDisposableTracker.instance, status => {
          if (status is AdStatus<ShowInterstitialFn>.GotAd got) interstitials[p] = got.ad;
          else interstitials.Remove(p);
        });
        provider.interstitials.init.load();
      }
      mode.subscribe(NoOpDisposableTracker.instance, m => { if (m != OperationMode.Default) hideBanner(); });
    }

    static IEnumerator keepLoaded(RewardedFns rewarded) {
      while (true) {
        if (!rewarded.available.value) rewarded.load();
        yield return new WaitForSeconds(RETRY_SECONDS);
      }
    }

    public Option<RewardedAdResult> showRewarded(string analyticsScreenName) {
      if (mode.value == OperationMode.NoAds) return Option<RewardedAdResult>.None;
      foreach (var provider in providers) {
        foreach (var watched in provider.rewarded.show()) {
          Log.d.info($"Rewarded video of {provider.network} shown on {analyticsScreenName}");
          watched.onComplete(_ => provider.rewarded.load());
          return F.some(new RewardedAdResult(provider.network, watched));
        }
      }
      return Option<RewardedAdResult>.None;
    }

    /// <summary>Shows an interstitial of the first network that has one; None when none is shown.</summary>
    public Option<AdNetwork> showInterstitial(string analyticsScreenName) {
      if (mode.value != OperationMode.Default) return Option<AdNetwork>.None;
      foreach (var provider in providers) {
        if (!interstitials.TryGetValue(provider, out var ad)) continue;
        interstitials.Remove(provider);
        ad.show(e => { if (e == AdEvent.Closed) provider.interstitials.init.load(); });
        Log.d.info($"Interstitial of {provider.network} shown on {analyticsScreenName}");
        return F.some(provider.network);
      }
      return Option<AdNetwork>.None;
    }

    /// <summary>Shows the banner of the first network that has one loaded (the others are asked to load one);
    /// None when no banner is shown.</summary>
    public Option<AdNetwork> showBanner(string analyticsScreenName) {
      if (mode.value != OperationMode.Default) return Option<AdNetwork>.None;
      foreach (var provider in providers) {
        if (!banners.TryGetValue(provider, out var banner)) {
          banners[provider] = banner = provider.banner(BannerCfg.Type.Bottom);
          banner.load();
        }
        if (!banner.available.value) continue;
        hideBanner();
        banner.show();
        _bannerShowing.value = F.some(provider.network);
        Log.d.info($"Banner of {provider.network} shown on {analyticsScreenName}");
        return _bannerShowing.value;
      }
      return Option<AdNetwork>.None;
    }

    public void hideBanner() {
      foreach (var banner in banners.Values) banner.hide();
      _bannerShowing.value = Option<AdNetwork>.None;
    }
  }
}

// Replacement of the framework's AdNetworkProviderHelpers: the base of the network adapters, with what they build
// their provider from, their logging and the device's form.
using System;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public abstract class AdNetworkProviderHelpers {
    /// <summary>A network's answer to an ad load.</summary>
    public enum CacheResult { Ad, Fail }

    protected static AdNetworkProvider.InitResult<A> createData<A>(A data, AdNetworkSignals signals) =>
      new AdNetworkProvider.InitResult<A>(data, signals);

    protected static BannerFns bannerFns(
      AdNetwork network, Action load, Action show, Action hide,
      com.beltelor.TLPLib.Reactive.IObservable<CacheResult> onAvailabilityChange, Option<CheckIfHasAdNow> onAboutToShowAd
    ) => new BannerFns(network, load, show, hide, onAvailabilityChange, onAboutToShowAd);

    protected static RewardedFns rewardedFns(
      AdNetwork network, Action load, Fn<Future<bool>> show,
      com.beltelor.TLPLib.Reactive.IObservable<CacheResult> onAvailabilityChange, Option<CheckIfHasAdNow> onAboutToShowAd
    ) => new RewardedFns(network, load, show, onAvailabilityChange, onAboutToShowAd);

    protected static void log(AdNetwork network, string callback, string data) => Log.d.info($"[{network}] {callback}: {data}");
    protected static void log0(AdNetwork network, string callback) => Log.d.info($"[{network}] {callback}");

    /// <summary>Tablets have squarer screens (4:3, 16:10) than phones (16:9 and longer).</summary>
    protected static bool isTablet =>
      (float) Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height) <= 1.6f;
  }
}

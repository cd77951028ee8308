/*
 * Builds the AdMob provider factory for Android and iOS. Its init function reads the AdMob config
 * and the user's data-collection consent, sets up the SDK event executor and adds debug console
 * commands for testing ads by hand. It returns a FactoryData that carries the config, the consent
 * flag and a shared reactive sound-disable flag. The banner, interstitial and rewarded creators
 * each receive that FactoryData. Each creator turns SDK load events into availability pushes for
 * the generic provider helpers, and full-screen ads set the shared flag while they are open. Every
 * ad request is built by createRequest, which applies the consent and child-directed settings.
 */
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using JetBrains.Annotations;
using System;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.TLPLib;
using com.beltelor.TLPLib.Utilities;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Logger;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using Application = UnityEngine.Application;
using Log = com.beltelor.TLPLib.Logger.Log;
using Random = System.Random;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class AdMobAdNet : AdNetworkProviderHelpers {
    /// <summary>
    /// The returned factory accepts only Android and iPhone platforms; getCfg picks the AdMob
    /// section out of the whole game config passed in at init.
    /// </summary>
    public static AdNetworkProvider.IFactory factory(
      AdNetwork NETWORK, Fn<LORVARELConfig, AdmobCfg> getCfg
    ) => new AdNetworkProvider.Factory<FactoryData>(
      NETWORK, new[] {RuntimePlatform.Android, RuntimePlatform.IPhonePlayer},
      initData => {
        var cfg = getCfg(initData.cfg);
        // Consent is read once here and stored as a plain bool, so every request built later by
        // this provider uses this snapshot.
        var userHasConsented = initData.deps.targetingData.dataCollection.allowed();

        // Runs before any BannerView, InterstitialAd or RewardBasedVideoAd is touched in this
        // init.
        MobileAdsEventExecutor.Initialize();
        BannerView.LORVARELChanges();
        InterstitialAd.LORVARELChanges();
        RewardBasedVideoAd.LORVARELChanges();
        // The handler runs on every console show, and each run declares fresh locals below (size,
        // position, child flag, banner, interstitial), so the console's test state starts over
        // each time the console opens.
        DConsole.instance.onShow += dc => {
          var registrar = dc.registrarFor(NETWORK.ToString());
          registrar.register("Show config", () => cfg);

          // Starts as the standard banner; the size commands below overwrite it before a later
          // "Create Banner" uses it.
          var bannerSize = AdSize.Banner;
          var bannerSizes = new[] {
            F.t("banner", AdSize.Banner),
            F.t("iab banner", AdSize.IABBanner),
            F.t("leaderboard", AdSize.Leaderboard),
            F.t("medium rectangle", AdSize.MediumRectangle),
            F.t("smart banner", AdSize.SmartBanner),
          };
          // Each iteration has its own t, so every command assigns its own size rather than the
          // last one in the array.
          foreach (var t in bannerSizes)
            registrar.register($"banner size={t._1}", () => { bannerSize = t._2; });
          var bannerPosition = AdPosition.Top;
          registrar.register("Banner position?", () => bannerPosition);
          foreach (var p in EnumUtils.GetValues<AdPosition>())
            registrar.register($"banner position={p}", () => bannerPosition = p);
          // None means the child-directed tag is left off test requests entirely; "Clear for
          // children" returns to that state.
          Option<bool> directedForChildren = F.none<bool>();
          registrar.register("For children?", () => directedForChildren);
          registrar.register(
            "Clear for children", () => directedForChildren = directedForChildren.none
          );
          foreach (var b in DConsole.bools)
            registrar.register($"For children={b}", () => directedForChildren = b.some());

          // Holds the banner made by "Create Banner", which uses the size and position chosen at
          // that moment, so pick them first.
          Option<BannerView> banner = F.none<BannerView>();
          registrar.register(
            "Create Banner",
            () => banner = new BannerView(cfg.bannerId, bannerSize, bannerPosition)
            .tap(ad => registerBannerLogging(NETWORK, ad)).some()
          );
          registrar.register(
            "Load Banner", () => banner,
            b => b.LoadAd(createRequest(directedForChildren, "banner", userHasConsented).Build())
          );
          registrar.register(
            "Show Banner", () => banner, b => b.Show()
          );
          registrar.register(
            "Hide Banner", () => banner, b => b.Hide()
          );
          registrar.register(
            "Destroy Banner", () => banner,
            b => {
              b.Destroy();
              // Reset to none after Destroy so later commands do not use a destroyed view.
              banner = banner.none;
            }
          );
          
          // Same pattern as the banner: "Create Interstitial" must run before the load, check,
          // show and destroy commands.
          Option<InterstitialAd> interstitial = F.none<InterstitialAd>();
          registrar.register(
            "Create Interstitial", 
            () => interstitial = new InterstitialAd(cfg.interstitialId)
              .tap(ad => registerInterstitialLogging(NETWORK, ad)).some()
          );
          registrar.register(
            "Load Interstitial", () => interstitial,
            i => i.LoadAd(
              createRequest(directedForChildren, "interstitial", userHasConsented).Build()
            )
          );
          registrar.register("Has Interstitial?", () => interstitial, i => i.IsLoaded());
          registrar.register(
            "Show Interstitial", () => interstitial, i => i.Show()
          );
          registrar.register(
            "Destroy Interstitial", () => interstitial,
            i => {
              i.Destroy();
              interstitial = interstitial.none;
            }
          );
          
          // RewardBasedVideoAd is a shared singleton, so these console commands drive the same
          // object that createRewarded uses.
          var rewarded = RewardBasedVideoAd.Instance;
          // The singleton is not bound to one ad unit, so the ID is passed with every LoadAd.
          var adUnitId = cfg.rewardedId;
          if (LORVARELGame.adNetworkLogging.value) registerRewardedLogging(NETWORK, rewarded);
          registrar.register(
            "Load rewarded",
            () => rewarded.LoadAd(
              createRequest(directedForChildren, "rewarded", userHasConsented).Build(), adUnitId
            )
          );
          registrar.register(
            "Rewarded ready?", () => rewarded.IsLoaded()
          );
          registrar.register(
            "Show rewarded", () => rewarded.Show()
          );
        };
        // One flag shared by the interstitial and rewarded creators through FactoryData; it is
        // true while a full-screen ad is open.
        var disableSound = RxRef.a(false);
        var signals = AdNetworkSignals.disableSoundsAndPauseTimer(disableSound);
        // On iPhone the flag feeds the sound and timer signals; other platforms get
        // AdNetworkSignals.empty, so the flag is not connected there.
        return createData(
          new FactoryData(cfg, userHasConsented, disableSound),
          signals: Application.platform == RuntimePlatform.IPhonePlayer ? signals : AdNetworkSignals.empty
        );
      },
      new AdNetworkProvider.Factory<FactoryData>.CreateBannerFns(
        (data, type) => {
          var bannerID = data.cfg.bannerId;
          // The banner type fixes size and position, e.g. Top on a tablet gives Leaderboard at the
          // top, and Bottom gives SmartBanner at the bottom.
          var bannerSize = getBannerSize(type);
          var adPosition = getBannerPosition(type);
          var bannerView = new BannerView(bannerID, bannerSize, adPosition);
          // Availability stream for this one view: each load result pushes Ad or Fail.
          var onAvailabilityChange = new Subject<CacheResult>();
          
          if (LORVARELGame.adNetworkLogging.value) registerBannerLogging(NETWORK, bannerView);

          bannerView.OnAdLoaded += (sender, args) => onAvailabilityChange.push(CacheResult.Ad);
          bannerView.OnAdFailedToLoad += (sender, args) => onAvailabilityChange.push(CacheResult.Fail);

          // Kept hidden right after creation so nothing appears until the helper calls show.
          bannerView.Hide();
          // Every load call builds a new request from the current config and consent snapshot.
          return bannerFns(
            network: NETWORK,
            load: () => bannerView.LoadAd(createBannerRequest(data.cfg.childDirected, data.userHasConsented).Build()),
            show: () => bannerView.Show(), hide: () => bannerView.Hide(),
            onAvailabilityChange: onAvailabilityChange,
            onAboutToShowAd: F.none<CheckIfHasAdNow>()
          );
        }
      ),
      createInterstitials: data => {
#pragma warning disable 618
        // One subject is shared by every InterstitialAd that the waterfall lambda creates, so
        // results from successive loads arrive on the same stream.
        var cacheResult = new Subject<IAdStatus<ShowInterstitialFn>>();

        // Each call of this lambda creates a new InterstitialAd and starts loading it; the outcome
        // is reported only through cacheResult.
        return new InterstitialFns(AdWaterfallInit.a(NETWORK, () => {
          var newAd = new InterstitialAd(data.cfg.interstitialId);
          newAd.OnAdLoaded += (sender, args) => {
            // The show function is pushed only after a load succeeds, and its report handlers are
            // attached only when show is called, so events are reported for the ad that is
            // actually shown.
            cacheResult.push(AdStatus<ShowInterstitialFn>.GotAd.a(
              new ShowInterstitialFn(report => {
                newAd.OnAdOpening += (o, eventArgs) => report(AdEvent.Shown);
                newAd.OnAdClosed += (o, eventArgs) => report(AdEvent.Closed);
                newAd.OnAdLeavingApplication += (o, eventArgs) => report(AdEvent.Clicked);
                newAd.Show();
                // Success is returned right after Show is called; opening, closing and clicks
                // arrive later through report.
                return AdShowResult.success;
              })
            ));
          };
          newAd.OnAdFailedToLoad += (sender, args) => {
            // Every failed load pushes the same shared general failure value.
            cacheResult.push(AdStatus<ShowInterstitialFn>.Failure.generalInstance);
          };

          // Disable music and pause timer while ad is being displayed.
          newAd.OnAdOpening += (sender, args) => data.disableSound.value = true;
          // Pairs with the opening handler above so the flag goes back to false when the ad
          // closes.
          newAd.OnAdClosed += (sender, args) => data.disableSound.value = false;

          if (LORVARELGame.adNetworkLogging.value) registerInterstitialLogging(NETWORK, newAd);
          var interstitialRequest = createRequest(data.cfg.childDirected, "interstitial", data.userHasConsented).Build();
          newAd.LoadAd(interstitialRequest);
        }, cacheResult));
        #pragma warning restore 618

      },
      createRewarded: data => {
        // The singleton instance, so the handlers attached here stay attached for every later load
        // and show.
        var instance = RewardBasedVideoAd.Instance;
        var adUnitId = data.cfg.rewardedId;
        // Set up events.
        
        if (LORVARELGame.adNetworkLogging.value) registerRewardedLogging(NETWORK, instance);
        instance.OnAdOpening += (sender, args) => data.disableSound.value = true;
        instance.OnAdClosed += (sender, args) => data.disableSound.value = false;

        // Fed by load success and failure; the helpers read it as the rewarded availability
        // stream.
        var cacheResult = new Subject<AdNetworkProviderHelpers.CacheResult>();
        instance.OnAdLoaded += (o, args) => cacheResult.push(CacheResult.Ad);
        instance.OnAdFailedToLoad += (o, args) => cacheResult.push(CacheResult.Fail);
        return rewardedFns(
          NETWORK,
          load: () => instance.LoadAd(createRequest(data.cfg.childDirected, "rewarded", data.userHasConsented).Build(), adUnitId),
          show: () => Future<bool>.async((p, _) => {
            EventHandler<Reward> rewardHandler =
              (o, args) => p.complete(true);
            EventHandler<EventArgs> closeOrLeaveHandler =
              (o, args) => p.complete(false);
            
            instance.OnAdRewarded += rewardHandler;
            instance.OnAdClosed += closeOrLeaveHandler;
            instance.OnAdLeavingApplication += closeOrLeaveHandler;
            // Handlers are removed once the future completes, so a later show does not complete an
            // old promise.
            _.onComplete(_1 => {
              // Unregister when done.
              instance.OnAdRewarded -= rewardHandler;
              instance.OnAdClosed -= closeOrLeaveHandler;
              instance.OnAdLeavingApplication -= closeOrLeaveHandler;
            });
            // Show is called only after all three handlers are attached, so no event is missed.
            instance.Show();
          }),
          onAvailabilityChange: cacheResult,
          onAboutToShowAd: Option<CheckIfHasAdNow>.None
        );
      }
    );

    /// <summary>
    /// Adds logging handlers only; the load and availability handlers are attached elsewhere.
    /// </summary>
    private static void registerBannerLogging(AdNetwork network, BannerView bannerView) {
      bannerView.OnAdFailedToLoad += (sender, args) => log(network, "BannerView.OnAdFailedToLoad", args.Message);
      bannerView.OnAdClosed += (sender, args) => log0(network, "BannerView.OnAdClosed");
      bannerView.OnAdLeavingApplication += (sender, args) => log0(network, "BannerView.OnAdLeavingApplication");
      bannerView.OnAdLoaded += (sender, args) => log0(network, "BannerView.OnAdLoaded");
      bannerView.OnAdOpening += (sender, args) => log0(network, "BannerView.OnAdOpening");
    }
    
    private static void registerInterstitialLogging(AdNetwork network, InterstitialAd interstitialAd) {
      interstitialAd.OnAdFailedToLoad += (sender, args) => log(network, "InterstitialAd.OnAdFailedToLoad", args.Message);
      interstitialAd.OnAdClosed += (sender, args) => log0(network, "InterstitialAd.OnAdClosed");
      interstitialAd.OnAdLeavingApplication += (sender, args) => log0(network, "InterstitialAd.OnAdLeavingApplication");
      interstitialAd.OnAdLoaded += (sender, args) => log0(network, "InterstitialAd.OnAdLoaded");
      interstitialAd.OnAdOpening += (sender, args) => log0(network, "InterstitialAd.OnAdOpening");
    }
    
    /// <summary>
    /// Unlike the others, rewarded logging records the reward type instead of an opening event.
    /// </summary>
    private static void registerRewardedLogging(AdNetwork network, RewardBasedVideoAd rewardedAd) {
      rewardedAd.OnAdFailedToLoad += (sender, args) => log(network, "RewardBasedVideoAd.OnAdFailedToLoad", args.Message);
      rewardedAd.OnAdClosed += (sender, args) => log0(network, "RewardBasedVideoAd.OnAdClosed");
      rewardedAd.OnAdLeavingApplication += (sender, args) => log0(network, "RewardBasedVideoAd.OnAdLeavingApplication");
      rewardedAd.OnAdLoaded += (sender, args) => log0(network, "RewardBasedVideoAd.OnAdLoaded");
      rewardedAd.OnAdRewarded += (sender, reward) => log(network, "RewardBasedVideoAd.OnAdRewarded", reward.Type);
    }

    /// <summary>
    /// Shortcut that tags the request type as "banner" in the debug log.
    /// </summary>
    static AdRequest.Builder createBannerRequest(Option<bool> isChildDirected, bool userHasConsented) =>
      createRequest(isChildDirected, "banner", userHasConsented);

    static AdRequest.Builder createRequest(
      Option<bool> childDirectedOpt, string type, bool userHasConsented
    ) {
      var builder = new AdRequest.Builder();
      // With consent the extra is "0"; without it the extra is "1", which tells AdMob to serve
      // non-personalized ads.
      builder.AddExtra("npa", userHasConsented ? "0" : "1");
      // The Option yields zero or one value, so the child-directed tag is set only when a value is
      // present; with none, no tag and no log line are added.
      foreach (var childDirected in childDirectedOpt) {
        if (Log.d.isDebug()) Log.d.debug($"AdMob {type} TagForChildDirectedTreatment: {childDirected}");
        builder.TagForChildDirectedTreatment(childDirected);
      }
      // Both test device IDs are added to every request built here.
      builder.AddTestDevice("TEST_DEVICE_ID_1");
      builder.AddTestDevice("TEST_DEVICE_ID_2");
      return builder;
    }

    /// <summary>
    /// Top gives Leaderboard on tablets (isTablet) and Banner on phones; Bottom always gives
    /// SmartBanner; any other type throws.
    /// </summary>
    private static AdSize getBannerSize(BannerCfg.Type type) {
      if (type == BannerCfg.Type.Top)
        return isTablet ? AdSize.Leaderboard : AdSize.Banner;
      else if (type == BannerCfg.Type.Bottom)
        return AdSize.SmartBanner;
      else
        throw new IllegalStateException("Unknown banner type: " + type);
    }

    private static AdPosition getBannerPosition(BannerCfg.Type type) {
      if (type == BannerCfg.Type.Top)
        return AdPosition.Top;
      else if (type == BannerCfg.Type.Bottom)
        return AdPosition.Bottom;
      else
        throw new IllegalStateException("Unknown banner type: " + type);
    }

    /// <summary>
    /// Carries the init results into each creator; equality compares the config, the consent flag
    /// and the shared flag object.
    /// </summary>
    struct FactoryData : IEquatable<FactoryData> {
      public readonly AdmobCfg cfg;
      public readonly bool userHasConsented;
      public readonly IRxRef<bool> disableSound;

      public FactoryData(AdmobCfg cfg, bool userHasConsented, IRxRef<bool> disableSound) {
        this.cfg = cfg;
        this.userHasConsented = userHasConsented;
        this.disableSound = disableSound;
      }

      public override string ToString() =>
        $"FactoryData(cfg: {cfg}, userHasConsented: {userHasConsented}, disableSound: {disableSound})";

      /// <summary>
      /// Combines the three fields with multiplier 397. With hashes a, b and c the result is
      /// ((a*397)^b)*397^c, and unchecked lets overflow wrap instead of throwing.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ cfg.GetHashCode();
          hashCode = (hashCode * 397) ^ userHasConsented.GetHashCode();
          hashCode = (hashCode * 397) ^ (disableSound != null ? disableSound.GetHashCode() : 0);
          return hashCode;
        }
      }

      public bool Equals(FactoryData other) {
        return cfg.Equals(other.cfg) && userHasConsented.Equals(other.userHasConsented) &&
               disableSound.Equals(other.disableSound);
      }

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        // A boxed FactoryData compares by fields; any other type gives false.
        return obj is FactoryData && Equals((FactoryData) obj);
      }

      public static bool operator ==(FactoryData left, FactoryData right) {
        return left.Equals(right);
      }

      public static bool operator !=(FactoryData left, FactoryData right) {
        return !left.Equals(right);
      }
    }
  }
}

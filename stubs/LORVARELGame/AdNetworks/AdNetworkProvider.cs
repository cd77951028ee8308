// Replacement of the framework's AdNetworkProvider: one ad network, set up for the game: its banners, interstitials,
// rewarded videos and the signals it gives while it shows an ad. Its Factory makes it from the framework's config on
// the platforms the network supports (Application.platform); elsewhere there is none.
using System;
using System.Linq;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AdNetworkProvider {
    public interface IFactory {
      AdNetwork network { get; }
      Option<AdNetworkProvider> create(InitData initData);
    }

    public class Deps {
      public readonly AdTargetingData targetingData;
      public Deps(AdTargetingData targetingData) { this.targetingData = targetingData; }
    }

    public class InitData {
      public readonly LORVARELConfig cfg;
      public readonly Deps deps;

      public InitData(LORVARELConfig cfg, Deps deps) {
        this.cfg = cfg;
        this.deps = deps;
      }
    }

    /// <summary>What a network's set-up gives: its own data, for making its ads, and its signals.</summary>
    public class InitResult<A> {
      public readonly A data;
      public readonly AdNetworkSignals signals;

      public InitResult(A data, AdNetworkSignals signals) {
        this.data = data;
        this.signals = signals;
      }
    }

    public class Factory<A> : IFactory {
      public class CreateBannerFns {
        public readonly Fn<A, BannerCfg.Type, BannerFns> create;
        public CreateBannerFns(Fn<A, BannerCfg.Type, BannerFns> create) { this.create = create; }
      }

      public AdNetwork network { get; }
      readonly RuntimePlatform[] platforms;
      readonly Fn<InitData, InitResult<A>> init;
      readonly CreateBannerFns createBanner;
      readonly Fn<A, InterstitialFns> createInterstitials;
      readonly Fn<A, RewardedFns> createRewarded;

      public Factory(
        AdNetwork network, RuntimePlatform[] platforms, Fn<InitData, InitResult<A>> init,
        CreateBannerFns createBanner, Fn<A, InterstitialFns> createInterstitials, Fn<A, RewardedFns> createRewarded
      ) {
        this.network = network;
        this.platforms = platforms;
        this.init = init;
        this.createBanner = createBanner;
        this.createInterstitials = createInterstitials;
        this.createRewarded = createRewarded;
      }

      public Option<AdNetworkProvider> create(InitData initData) {
        if (!platforms.Contains(Application.platform)) return Option<AdNetworkProvider>.None;
        var result = init(initData);
        return F.some(new AdNetworkProvider(
          network, result.signals, type => createBanner.create(result.data, type),
          createInterstitials(result.data), createRewarded(result.data)
        ));
      }
    }

    public readonly AdNetwork network;
    public readonly AdNetworkSignals signals;
    readonly Fn<BannerCfg.Type, BannerFns> createBanner;
    public readonly InterstitialFns interstitials;
    public readonly RewardedFns rewarded;

    AdNetworkProvider(
      AdNetwork network, AdNetworkSignals signals, Fn<BannerCfg.Type, BannerFns> createBanner,
      InterstitialFns interstitials, RewardedFns rewarded
    ) {
      this.network = network;
      this.signals = signals;
      this.createBanner = createBanner;
      this.interstitials = interstitials;
      this.rewarded = rewarded;
    }

    /// <summary>A new banner of that kind.</summary>
    public BannerFns banner(BannerCfg.Type type) => createBanner(type);
  }
}

// Replacement of the framework's LORVARELAds: the ads subsystem over the networks that run on this platform. It
// asks each network for a rewarded video at start, after each one is shown, and every 30 s while it has none; a
// video is available when some network has one, and shown from the first network that has.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class LORVARELAds : RewardedAds {
    const float RETRY_SECONDS = 30;

    readonly ImmutableArray<AdNetworkProvider> providers;
    public IRxVal<bool> rewardedAdAvailable { get; }

    public LORVARELAds(IEnumerable<AdNetworkProvider.IFactory> factories, AdNetworkProvider.InitData initData) {
      providers = factories.SelectMany(factory => factory.create(initData)).ToImmutableArray();
      rewardedAdAvailable = RxValOps.anyOf(providers.Select(p => p.rewarded.available));
      foreach (var provider in providers) ASync.StartCoroutine(keepLoaded(provider.rewarded));
    }

    static IEnumerator keepLoaded(RewardedFns rewarded) {
      while (true) {
        if (!rewarded.available.value) rewarded.load();
        yield return new WaitForSeconds(RETRY_SECONDS);
      }
    }

    public Option<RewardedAdResult> showRewarded(string analyticsScreenName) {
      foreach (var provider in providers) {
        foreach (var watched in provider.rewarded.show()) {
          Log.d.info($"Rewarded video of {provider.network} shown on {analyticsScreenName}");
          watched.onComplete(_ => provider.rewarded.load());
          return F.some(new RewardedAdResult(provider.network, watched));
        }
      }
      return Option<RewardedAdResult>.None;
    }
  }
}

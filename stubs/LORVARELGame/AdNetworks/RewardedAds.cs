// Replacement of the framework's RewardedAds: rewarded videos, whichever network has one.
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public interface RewardedAds {
    IRxVal<bool> rewardedAdAvailable { get; }
    /// <summary>None when no network has a video; else the video is shown.</summary>
    Option<RewardedAdResult> showRewarded(string analyticsScreenName);
  }
}

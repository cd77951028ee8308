// Replacement of the framework's IBeltarixApi: the maker's own ad service, which serves the game's ads instead of
// LORVARELAds in builds with that part: rewarded videos, an offerwall that pays coins, a cross-promotion bubble.
// BeltarixApi is the one there is.
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.beltarix {
  public interface IBeltarixApi {
    IRxVal<bool> videoAvailable { get; }
    /// <summary>Completes when the video is closed.</summary>
    Future<BeltarixApi.AdResult> showVideo();

    bool isOfferwallAvailable();
    /// <summary>Completes when the offerwall is closed, with what it paid.</summary>
    Future<BeltarixApi.FyberResult> showOfferWall();

    bool isCrossPromoAvailable();
    void showCrossPromo();

    /// <summary>Shows an interstitial ad, if the service has one.</summary>
    void showAd();
    /// <summary>Shows the ad the service gives when the player leaves the game, if it has one.</summary>
    void showExitAd();
  }
}

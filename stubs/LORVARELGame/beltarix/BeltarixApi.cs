// Replacement of the framework's BeltarixApi: the maker's own ad service. There is no service here: no video,
// offerwall or cross-promotion is available unless a test's own call makes it so, and a video or offerwall shown
// ends only when a test's call closes it (with what the player did there).
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.beltarix {
  public sealed class BeltarixApi : IBeltarixApi {
    public enum AdCloseReason : byte { FINISHED, CLOSED_EARLY }

    public sealed class AdResult {
      public readonly AdCloseReason reason;
      public AdResult(AdCloseReason reason) { this.reason = reason; }
    }

    public sealed class FyberCoins {
      public readonly int amount;
      public FyberCoins(int amount) { this.amount = amount; }
    }

    /// <summary>What the offerwall paid: coins, or why it paid none.</summary>
    public sealed class FyberResult {
      public readonly Either<string, FyberCoins> value;
      public FyberResult(Either<string, FyberCoins> value) { this.value = value; }
    }

    /// <summary>The service, ready at once (there is nothing to connect to).</summary>
    public static Future<IBeltarixApi> init(bool isFirstSession) => Future.successful<IBeltarixApi>(new BeltarixApi());

    BeltarixApi() { }

    readonly IRxRef<bool> _videoAvailable = RxRef.a(false);
    Option<Promise<AdResult>> video = F.none<Promise<AdResult>>();
    Option<Promise<FyberResult>> offerwall = F.none<Promise<FyberResult>>();

    /// <summary>Stand-in only: what the service has ready.</summary>
    public bool offerwallAvailable, crossPromoAvailable;
    /// <summary>Stand-in only: how many times the cross-promotion was opened.</summary>
    public int crossPromoShows { get; private set; }
    /// <summary>Stand-in only: whether the service has an interstitial, and an exit ad; how many of each were shown.</summary>
    public bool adAvailable, exitAdAvailable;
    public int adShows { get; private set; }
    public int exitAdShows { get; private set; }

    public IRxVal<bool> videoAvailable => _videoAvailable;
    public void setVideoAvailable(bool available) => _videoAvailable.value = available;

    public Future<AdResult> showVideo() {
      var result = Future.async(out Promise<AdResult> promise);
      video = F.some(promise);
      return result;
    }

    /// <summary>Stand-in only: the player closes the video shown, having watched it all or not.</summary>
    public void closeVideo(bool finished) {
      foreach (var p in video) p.complete(new AdResult(finished ? AdCloseReason.FINISHED : AdCloseReason.CLOSED_EARLY));
      video = F.none<Promise<AdResult>>();
    }

    public bool isOfferwallAvailable() => offerwallAvailable;

    public Future<FyberResult> showOfferWall() {
      var result = Future.async(out Promise<FyberResult> promise);
      offerwall = F.some(promise);
      return result;
    }

    /// <summary>Stand-in only: the player closes the offerwall shown, having earned that many coins there.</summary>
    public void closeOfferwall(int coinsEarned) {
      foreach (var p in offerwall)
        p.complete(new FyberResult(coinsEarned > 0
          ? Either<string, FyberCoins>.Right(new FyberCoins(coinsEarned))
          : Either<string, FyberCoins>.Left("no coins earned")));
      offerwall = F.none<Promise<FyberResult>>();
    }

    public bool isCrossPromoAvailable() => crossPromoAvailable;
    public void showCrossPromo() => crossPromoShows++;

    public void showAd() { if (adAvailable) adShows++; }
    public void showExitAd() { if (exitAdAvailable) exitAdShows++; }
  }
}

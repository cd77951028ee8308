// The stand-in's AdMob network (not a plugin API). It has no ads: a load is answered "No fill" unless a test
// stocked ads for that ad unit with fill(). It keeps the requests it got, the banners on screen and the full-screen
// ad being shown; the test plays the player's part on that ad (watch it to the end, click it, close it).
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.StandIn {
  public static class AdMobServer {
    static readonly Dictionary<string, int> stock = new Dictionary<string, int>();
    static readonly Dictionary<string, Reward> rewards = new Dictionary<string, Reward>();

    /// <summary>Every load request, with its ad unit, in order.</summary>
    public static readonly List<(string adUnitId, AdRequest request)> requests = new List<(string, AdRequest)>();
    internal static readonly List<BannerView> banners = new List<BannerView>();

    /// <summary>The full-screen ad (interstitial or rewarded video) now showing, or null.</summary>
    public static LoadableAd onScreen { get; internal set; }

    /// <summary>Banners loaded, shown and not hidden or destroyed.</summary>
    public static BannerView[] bannersOnScreen => banners.Where(b => b.isOnScreen).ToArray();

    /// <summary>Gives the ad unit <paramref name="count"/> more ads; its rewarded videos earn the reward given.</summary>
    public static void fill(string adUnitId, int count = 1, string rewardType = "coins", double rewardAmount = 1) {
      stock[adUnitId] = stock.TryGetValue(adUnitId, out var n) ? n + count : count;
      rewards[adUnitId] = new Reward { Type = rewardType, Amount = rewardAmount };
    }

    internal static bool take(string adUnitId, AdRequest request) {
      requests.Add((adUnitId, request));
      if (adUnitId == null || !stock.TryGetValue(adUnitId, out var n) || n == 0) return false;
      stock[adUnitId] = n - 1;
      return true;
    }

    internal static Reward rewardOf(string adUnitId) => rewards[adUnitId];

    /// <summary>The player watches the rewarded video on screen to its end.</summary>
    public static void watchToEnd() => onScreen?.watchedToEnd();

    /// <summary>The player clicks the ad on screen, which leaves the game for the advertiser.</summary>
    public static void click() => onScreen?.clicked();

    /// <summary>The player closes the ad on screen.</summary>
    public static void close() {
      var ad = onScreen;
      onScreen = null;
      ad?.closed();
    }

    /// <summary>Forgets every ad, request and handler, as a fresh start of the game.</summary>
    public static void reset() {
      stock.Clear();
      rewards.Clear();
      requests.Clear();
      banners.Clear();
      onScreen = null;
      BannerView.reset();
      InterstitialAd.reset();
      RewardBasedVideoAd.reset();
      MobileAdsEventExecutor.reset();
    }
  }
}

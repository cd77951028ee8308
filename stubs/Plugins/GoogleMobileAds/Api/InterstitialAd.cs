// Stand-in for GoogleMobileAds.Api.InterstitialAd: a full-screen ad of an ad unit, shown once per load.
using GoogleMobileAds.StandIn;

namespace GoogleMobileAds.Api {
  public class InterstitialAd : LoadableAd {
    static bool changed;
    /// <summary>The maker's change to the plugin: interstitials raise their events on the engine's Update.</summary>
    public static void LORVARELChanges() => changed = true;
    internal static void reset() => changed = false;
    protected override bool eventsInUpdate => changed;

    readonly string adUnitId;
    public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

    public void LoadAd(AdRequest request) => load(adUnitId, request);
    public void Show() => showFullScreen();
  }
}

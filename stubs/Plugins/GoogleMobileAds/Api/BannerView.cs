// Stand-in for GoogleMobileAds.Api.BannerView: a banner of a size at a place on the screen; it is on the screen
// while it is loaded and shown.
using GoogleMobileAds.StandIn;

namespace GoogleMobileAds.Api {
  public class BannerView : LoadableAd {
    static bool changed;
    /// <summary>The maker's change to the plugin: banners raise their events on the engine's Update.</summary>
    public static void LORVARELChanges() => changed = true;
    internal static void reset() => changed = false;
    protected override bool eventsInUpdate => changed;

    public readonly string adUnitId;
    public readonly AdSize size;
    public readonly AdPosition position;
    bool shown = true;

    public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
      this.adUnitId = adUnitId;
      size = adSize;
      this.position = position;
      AdMobServer.banners.Add(this);
    }

    internal bool isOnScreen => loaded && shown && !destroyed;

    public void LoadAd(AdRequest request) => load(adUnitId, request);
    public void Show() => shown = true;
    public void Hide() => shown = false;
  }
}

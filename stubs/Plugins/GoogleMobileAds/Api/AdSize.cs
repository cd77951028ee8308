// Stand-in for GoogleMobileAds.Api.AdSize: a banner's size in density-independent pixels; the smart banner is as
// wide as the screen.
namespace GoogleMobileAds.Api {
  public class AdSize {
    public static readonly AdSize Banner = new AdSize(320, 50);
    public static readonly AdSize IABBanner = new AdSize(468, 60);
    public static readonly AdSize Leaderboard = new AdSize(728, 90);
    public static readonly AdSize MediumRectangle = new AdSize(300, 250);
    public static readonly AdSize SmartBanner = new AdSize(0, 0) { IsSmartBanner = true };

    public int Width { get; }
    public int Height { get; }
    public bool IsSmartBanner { get; private set; }

    public AdSize(int width, int height) {
      Width = width;
      Height = height;
    }

    public override string ToString() => IsSmartBanner ? "SmartBanner" : $"{Width}x{Height}";
  }
}

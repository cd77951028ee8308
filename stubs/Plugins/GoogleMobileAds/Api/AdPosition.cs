// Stand-in for GoogleMobileAds.Api.AdPosition: where on the screen a banner sits.
namespace GoogleMobileAds.Api {
  /// <summary>
  /// Only Top and Bottom exist here; the plugin's AdPosition also has corner and centre positions.
  /// </summary>
  public enum AdPosition { Top, Bottom }
}

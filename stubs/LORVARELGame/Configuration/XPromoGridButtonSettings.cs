// Replacement of the framework's XPromoGridButtonSettings: one of the maker's other games as the cross-promotion
// config lists it (config data; there is no config server, so it holds what it is made with).
using System.Collections.Immutable;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  public sealed class XPromoGridButtonSettings {
    public readonly string name, bundleIdentifier, iconUrl;
    /// <summary>Whether the game is promoted as an ad (not shown to subscribers of the maker's kids service).</summary>
    public readonly bool isAd;
    /// <summary>Where it is shown, when only some countries or apps may show it.</summary>
    public readonly Option<ImmutableArray<string>> countryWhitelist, appWhitelist;
    /// <summary>Addresses told when the icon is seen and when it is clicked.</summary>
    public readonly ImmutableArray<string> trackingIconView, trackingIconClick;

    public XPromoGridButtonSettings(
      string name, string bundleIdentifier, string iconUrl, bool isAd,
      Option<ImmutableArray<string>> countryWhitelist, Option<ImmutableArray<string>> appWhitelist,
      ImmutableArray<string> trackingIconView, ImmutableArray<string> trackingIconClick
    ) {
      this.name = name;
      this.bundleIdentifier = bundleIdentifier;
      this.iconUrl = iconUrl;
      this.isAd = isAd;
      this.countryWhitelist = countryWhitelist;
      this.appWhitelist = appWhitelist;
      this.trackingIconView = trackingIconView;
      this.trackingIconClick = trackingIconClick;
    }

    public override string ToString() => $"{nameof(XPromoGridButtonSettings)}({name}, {bundleIdentifier})";
  }
}

// Replacement of the framework's XPromoGridButtonSettings: one of the maker's other games as the cross-promotion
// config lists it (config data, as made or read from the config server's document).
using System.Collections.Immutable;
using com.beltelor.TLPLib.Configuration;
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

    static readonly Config.Parser<object, ImmutableArray<string>> strings =
      Config.listParser(Config.stringParser).map(list => list.ToImmutableArray());

    /// <summary>A game in the document: its name, bundle identifier, icon path and whether it is an ad; whitelists and
    /// tracking addresses where it has them.</summary>
    public static readonly Config.Parser<object, XPromoGridButtonSettings> parser =
      Config.configParser.flatMapTry((path, cfg) => new XPromoGridButtonSettings(
        cfg.getString("name"), cfg.getString("bundle-identifier"), cfg.getString("icon-url"), cfg.getBool("is-ad"),
        cfg.get("country-whitelist", Config.opt(strings)), cfg.get("app-whitelist", Config.opt(strings)),
        cfg.get("tracking-icon-view", Config.opt(strings)).getOrElse(ImmutableArray<string>.Empty),
        cfg.get("tracking-icon-click", Config.opt(strings)).getOrElse(ImmutableArray<string>.Empty)
      ));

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

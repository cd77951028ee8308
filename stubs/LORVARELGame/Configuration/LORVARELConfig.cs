// Replacement of the framework's LORVARELConfig: the framework's own config, as made or read from the config server's
// document: its links and the game's AdMob ad units, which the AdMob adapter reads.
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  public class LORVARELConfig {
    public class Links {
      /// <summary>Where the rate-us button sends the player; empty when there is none.</summary>
      public readonly string rate;
      public Links(string rate) { this.rate = rate; }
    }

    /// <summary>The ad units the framework ships for the game (AdMob's are asked for ads only when a network of
    /// the game's start runs on the platform).</summary>
    public static readonly AdmobCfg shippedAdmob =
      new AdmobCfg("kidsracer-banner", "kidsracer-interstitial", "kidsracer-rewarded", Option<bool>.None);

    public readonly Links links;
    public readonly AdmobCfg admob;

    /// <summary>The config in the server's document: its links (the ad units are the shipped ones).</summary>
    public static readonly Config.Parser<object, LORVARELConfig> parser =
      Config.configParser.flatMapTry((path, cfg) => new LORVARELConfig(new Links(cfg.getString("links.rate"))));

    public LORVARELConfig(Links links, AdmobCfg admob = null) {
      this.links = links;
      this.admob = admob ?? shippedAdmob;
    }
  }
}

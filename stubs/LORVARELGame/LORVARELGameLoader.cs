// Replacement of the framework's game loader, its config stage: the configs the game starts with. The config server's
// document is the file the KIDSRACER_REMOTE_CONFIG setting names, else there is none unless a test's own call gives
// one (remoteConfig); without it the defaults the game ships are used. Given text (a JSON document with a "common" and
// a "game" part, and the framework's own parts: "lorvarel", its links, and "xpromo", the cross-promoted games) is
// parsed; a missing part falls back to its default (the error logged for the framework's parts), as does one that
// can't be read, its error logged. The framework's parts are read when the game starts them (tryInit); their
// defaults are what the framework ships: no links, the shipped ad units and no promoted games. The ads part starts
// with the framework's config, over the ad networks the game's start gives (their adapters are the game's); a
// network fills only what its stand-in server was stocked with, so no ad is ready unless a test stocked one.
using System;
using System.Collections.Immutable;
using System.IO;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.lorvarel_adnet.views;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Utilities;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELGameLoader {
    /// <summary>Stand-in only: the config server's document, which the game's loader reads: the file the
    /// KIDSRACER_REMOTE_CONFIG setting names, else none, unless a test's own call gives one.</summary>
    public static Option<string> remoteConfig = documentNamedBySetting();

    static Option<string> documentNamedBySetting() {
      var path = Environment.GetEnvironmentVariable("KIDSRACER_REMOTE_CONFIG");
      if (string.IsNullOrEmpty(path)) return Option<string>.None;
      try {
        return F.some(File.ReadAllText(path));
      }
      catch (Exception e) {
        Log.d.error($"The config server's document {path} can't be read: {e.Message}");
        return Option<string>.None;
      }
    }

    public class ImmediateConfigs<Common, Game> {
      public readonly Common gameCommon;
      public readonly Game game;

      public ImmediateConfigs(Common gameCommon, Game game) {
        this.gameCommon = gameCommon;
        this.game = game;
      }
    }

    public class ParseConfigsStageResult<Common, Game> {
      public readonly ImmediateConfigs<Common, Game> immediateConfigs;
      public readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem;
      public readonly IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem;

      readonly ImmutableArray<AdNetworkProvider.IFactory> adNetworks;

      public ParseConfigsStageResult(
        ImmediateConfigs<Common, Game> immediateConfigs, Fn<LORVARELConfig> lorvarelConfig,
        Fn<TLPXPromoConfig> xpromoConfig, ImmutableArray<AdNetworkProvider.IFactory> adNetworks
      ) {
        this.immediateConfigs = immediateConfigs;
        lorvarelCfgSubsystem = new DelayedInitSubsystem<LORVARELConfig>(() => F.some(lorvarelConfig()));
        lorvarelXPromoCfgSubsystem = new DelayedInitSubsystem<TLPXPromoConfig>(() => F.some(xpromoConfig()));
        this.adNetworks = adNetworks;
      }

      /// <summary>The ads part: it starts once the framework's config is there (starting that part too), in the mode
      /// the game gives.</summary>
      public IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame game, ITiming timing, AdTargetingData targetingData,
        LazyVal<LORVARELAdNetBannerAdView> bannerView, LazyVal<LORVARELAdNetInterstitialAdView> interstitialView,
        ILog log, LORVARELAnalytics analytics, Fn<OperationMode> mode
      ) => new DelayedInitSubsystem<LORVARELAds>(() =>
        lorvarelCfgSubsystem.tryInit().map(cfg => {
          var ads = new LORVARELAds(
            adNetworks,
            new AdNetworkProvider.InitData(cfg, new AdNetworkProvider.Deps(targetingData))
          );
          ads.mode.value = mode();
          if (log.isDebug()) log.debug($"LORVARELAds started in {ads.mode.value} mode");
          return ads;
        })
      );
    }

    public static ParseConfigsStageResult<Common, Game> parseConfigs<Common, Game>(
      Option<string> remoteConfig,
      Config.Parser<object, Common> commonParser, Common commonDefault,
      Config.Parser<object, Game> gameParser, Game gameDefault,
      ImmutableArray<AdNetworkProvider.IFactory> adNetworks = default
    ) {
      var root = remoteConfig.map(Config.parseJson);
      A part<A>(string key, Config.Parser<object, A> parser, A defaultValue, bool missingLogged = false) {
        if (root.isNone) return defaultValue;
        var parsed = root.get.flatMapRight(cfg => Config.opt(parser)(key, cfg.get(key, Config.idParser<object>())));
        if (parsed.isLeft) {
          Log.d.error($"Config '{key}' can't be read, using the shipped defaults: {parsed.__unsafeGetLeft.s}");
          return defaultValue;
        }
        if (missingLogged && parsed.__unsafeGetRight.isNone)
          Log.d.error($"Config '{key}' is not in the document, using the shipped defaults");
        return parsed.__unsafeGetRight.getOrElse(defaultValue);
      }
      return new ParseConfigsStageResult<Common, Game>(
        new ImmediateConfigs<Common, Game>(part("common", commonParser, commonDefault), part("game", gameParser, gameDefault)),
        () => part("lorvarel", LORVARELConfig.parser, new LORVARELConfig(new LORVARELConfig.Links("")), true),
        () => part("xpromo", TLPXPromoConfig.parser, new TLPXPromoConfig(
          ImmutableArray<XPromoGridButtonSettings>.Empty, new TLPXPromoSharedConfig(new Url(""))
        ), true),
        adNetworks.IsDefault ? ImmutableArray<AdNetworkProvider.IFactory>.Empty : adNetworks
      );
    }
  }
}

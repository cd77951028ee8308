// Replacement of the framework's AdNetwork_: reading an ad network from config by its name (any letter case).
using System;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public static class AdNetwork_ {
    public static readonly Config.Parser<object, AdNetwork> cfgParser = Config.stringParser.flatMap(s =>
      Enum.TryParse<AdNetwork>(s, ignoreCase: true, out var network) && Enum.IsDefined(typeof(AdNetwork), network)
        ? F.some(network) : Option<AdNetwork>.None
    );
  }
}

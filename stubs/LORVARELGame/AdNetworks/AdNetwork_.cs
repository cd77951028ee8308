// Replacement of the framework's AdNetwork_: reading an ad network from config by its name (any letter case).
using System;
using System.Linq;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public static class AdNetwork_ {
    public static readonly Config.Parser<object, AdNetwork> cfgParser = Config.stringParser.flatMap(s =>
      Enum.GetValues(typeof(AdNetwork)).Cast<AdNetwork>()
        .Where(n => string.Equals(n.ToString(), s, StringComparison.OrdinalIgnoreCase))
        .Select(F.some).DefaultIfEmpty(Option<AdNetwork>.None).First()
    );
  }
}

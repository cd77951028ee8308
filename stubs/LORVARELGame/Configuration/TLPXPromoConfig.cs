// Replacement of the framework's TLPXPromoConfig: the cross-promotion config as the server sends it (read from the
// config server's document): the promoted games and the address their icons are under.
using System.Collections.Immutable;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Data;

namespace com.beltelor.LORVARELGame.Configuration {
  public sealed class TLPXPromoConfig {
    public readonly ImmutableArray<XPromoGridButtonSettings> apps;
    public readonly TLPXPromoSharedConfig shared;

    public static readonly Config.Parser<object, TLPXPromoConfig> parser =
      Config.configParser.flatMapTry((path, cfg) => new TLPXPromoConfig(
        cfg.getList("apps", XPromoGridButtonSettings.parser).ToImmutableArray(),
        new TLPXPromoSharedConfig(new Url(cfg.getString("base-url")))
      ));

    public TLPXPromoConfig(ImmutableArray<XPromoGridButtonSettings> apps, TLPXPromoSharedConfig shared) {
      this.apps = apps;
      this.shared = shared;
    }
  }
}

// Replacement of the framework's TLPXPromoStatefulConfig: the cross-promotion games this device may show, with what
// it knows of each.
using System.Collections.Immutable;

namespace com.beltelor.LORVARELGame.Configuration {
  public sealed class TLPXPromoStatefulConfig {
    public readonly ImmutableArray<XPromoGridButtonStatefulSettings> apps;
    public readonly TLPXPromoSharedConfig shared;

    public TLPXPromoStatefulConfig(ImmutableArray<XPromoGridButtonStatefulSettings> apps, TLPXPromoSharedConfig shared) {
      this.apps = apps;
      this.shared = shared;
    }
  }
}

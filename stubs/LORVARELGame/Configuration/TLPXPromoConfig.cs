// Replacement of the framework's TLPXPromoConfig: the cross-promotion config as the server sends it (there is no
// server here, so it holds what it is made with).
using System.Collections.Immutable;

namespace com.beltelor.LORVARELGame.Configuration {
  public sealed class TLPXPromoConfig {
    public readonly ImmutableArray<XPromoGridButtonSettings> apps;
    public readonly TLPXPromoSharedConfig shared;

    public TLPXPromoConfig(ImmutableArray<XPromoGridButtonSettings> apps, TLPXPromoSharedConfig shared) {
      this.apps = apps;
      this.shared = shared;
    }
  }
}

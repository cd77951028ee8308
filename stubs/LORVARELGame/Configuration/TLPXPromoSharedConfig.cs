// Replacement of the framework's TLPXPromoSharedConfig: what the cross-promotion config says for all its games: the
// address that the icons' paths are under.
using com.beltelor.TLPLib.Data;

namespace com.beltelor.LORVARELGame.Configuration {
  public sealed class TLPXPromoSharedConfig {
    public readonly Url baseUrl;
    public TLPXPromoSharedConfig(Url baseUrl) { this.baseUrl = baseUrl; }
  }
}

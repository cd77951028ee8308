// Replacement of the framework's ITLPIAB: the game's in-app billing; purchases can be made once the platform's store
// says billing is supported.
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.tlpiab {
  public interface ITLPIAB : IAPStateProvider {
    /// <summary>Some once the store supports billing; None where there is no store.</summary>
    Future<Option<ITLPSupportedIAB>> billingSupported { get; }
  }
}

// Replacement of the framework's LORVARELGame: so far its developer setting that logs every ad network callback.
using com.beltelor.TLPLib.Data;

namespace com.beltelor.LORVARELGame {
  public class LORVARELGame {
    public static readonly PrefVal<bool> adNetworkLogging = PrefVal.player.boolean("LORVARELGame.adNetworkLogging");
  }
}

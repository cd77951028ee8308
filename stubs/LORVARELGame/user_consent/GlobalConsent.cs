// Replacement of the framework's GlobalConsent: the player's consent to data collection, kept in the player prefs
// (allowed until the player opts out).
using com.beltelor.TLPLib.Data;

namespace com.beltelor.LORVARELGame.user_consent {
  public static class GlobalConsent {
    public static readonly PrefVal<bool> dataCollectionAllowedGlobal =
      PrefVal.player.boolean("data-collection-allowed-global", true);
  }
}

// Replacement of the framework's LORVARELGameAnalytics: so far the id that tells this install apart in analytics
// and feedback: made at random the first time it is read, then kept in the player's prefs.
using System;
using com.beltelor.TLPLib.Data;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELGameAnalytics {
    public static PrefVal<string> clientId {
      get {
        var id = PrefVal.player.str("LORVARELGameAnalytics.clientId");
        if (id.value == "") id.value = Guid.NewGuid().ToString();
        return id;
      }
    }
  }
}

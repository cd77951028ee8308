using com.beltelor.TLPLib.Data;

namespace Assets.Code.Models {
  /// <summary>
  /// The player's history kept across runs: how many times the game was started and how many races were started.
  /// Each new instance counts one more session.
  /// </summary>
  public class GamePrefs {
    readonly PrefVal<uint> sessions = PrefVal.player.uinteger("game-sessions");
    readonly PrefVal<uint> races = PrefVal.player.uinteger("races-started");

    /// <summary>This run is the first one on the device.</summary>
    public readonly bool firstSession;

    public GamePrefs() {
      firstSession = sessions.value == 0;
      sessions.value++;
    }

    /// <summary>No race was started yet.</summary>
    public bool firstRace => races.value == 0;

    public void newRace() => races.value++;
  }
}

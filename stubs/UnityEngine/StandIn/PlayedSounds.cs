// The stand-in's own record of what audio sources were told to play (not a Unity API): nothing is heard, so the
// host and the tests read this. EngineLoop.reset() clears it.
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class PlayedSounds {
    public static readonly List<PlayedSound> all = new List<PlayedSound>();
  }
}

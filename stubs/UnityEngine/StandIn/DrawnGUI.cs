// The stand-in's record of what the scripts' OnGUI drew in the last frame (not a Unity API): nothing is shown, so the
// host and the tests read this. Each frame's OnGUI pass starts it afresh.
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class DrawnGUI {
    public static readonly List<DrawnBox> boxes = new List<DrawnBox>();
  }
}

using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// The developers' shortcuts (auto-drive, finish, lose, quicker unlocks...), on in the editor and in development
  /// builds.
  /// </summary>
  public static class TestingShortcuts {
    public static bool enabled { get; private set; }

    public static void init() => enabled = Application.isEditor || Debug.isDebugBuild;

    /// <summary>Shows or hides the play screen's HUD.</summary>
    public static bool playUiEnabled {
      set {
        foreach (var playScreen in PlayScreen.instance) playScreen.playUiEnabled = value;
      }
    }
  }
}

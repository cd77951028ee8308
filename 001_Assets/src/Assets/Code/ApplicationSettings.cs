using com.beltelor.TLPLib.Data;

namespace Assets.Code {
  /// <summary>The application's developer settings, kept in the player's prefs (off until a developer turns one on).</summary>
  public static class ApplicationSettings {
    static readonly PrefVal<bool> _profileControllerLoading =
      PrefVal.player.boolean("ApplicationSettings.profileControllerLoading", false);

    /// <summary>Log how long each part of the main controller takes to load.</summary>
    public static bool profileControllerLoading => _profileControllerLoading.value;
  }
}

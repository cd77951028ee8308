namespace Assets.Code.Screens {
  /// <summary>Marks of screens, to go back to (or past) the screens that have them.</summary>
  public enum ScreenTag : byte {
    /// <summary>A screen a level is started from: restarting the level goes back to it, then loads the level again.</summary>
    AFTER_HOT_RESTART
  }
}

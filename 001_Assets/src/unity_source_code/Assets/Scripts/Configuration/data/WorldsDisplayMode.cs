namespace Assets.Code.Configuration {
  /// <summary>
  /// How a game with two sets of worlds (A and B) shows them: only one set, or one set first and then the other,
  /// the second set either following in order or already unlocked.
  /// </summary>
  public enum WorldsDisplayMode {
    OnlyA, OnlyB, AThenB, BThenA, AThenBUnlocked, BThenAUnlocked
  }
}

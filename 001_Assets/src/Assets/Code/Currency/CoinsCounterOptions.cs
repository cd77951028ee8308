namespace Assets.Code.Currency {
  /// <summary>What the coins counter of a level shows.</summary>
  public enum CoinsCounterOptions {
    /// <summary>The player's coins, growing by the coins picked up in the level.</summary>
    ShowCoinsCollectedInLevel,
    /// <summary>Only the coins picked up in this level.</summary>
    OnlyLevelCoinsCounter
  }
}

namespace Assets.Code.Currency {
  /// <summary>Where the coins picked up in a level go.</summary>
  public enum CoinsCollectOptions {
    /// <summary>Each coin is added to the player's coins as it is picked up.</summary>
    InstantlyAddedToPlayerCoins,
    /// <summary>The coins picked up are counted and paid out as the level's reward when it ends.</summary>
    CollectedForLevelReward
  }
}

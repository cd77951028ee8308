namespace Assets.Code.Configuration {
  /// <summary>
  /// A part of the game config that an A/B test can vary. An experiment is only joined when the game knows every
  /// capability it requires (see <see cref="ABTestCapability_.parse"/>).
  /// </summary>
  public enum ABTestCapability {
    FPS,
    RewardedAdRequiredToWinCar,
    SubscriptionCountdownTime,
    SubscriptionPitchText,
    MiniGamesButton,
    MiniGamesMonetization,
    SubscriptionKeyMovementType,
    FallbackBanners,
    CarCustomization,
    PercentOfCarPartsUnlockedFromGroup,
    CustomizationTutorial,
    CoinsForRewardedAd,
    NextWorldUnlockMode,
    WorldsDisplayMode
  }
}

namespace Assets.Code.Screens.enums {
  /// <summary>The kinds of screens; analytics name a screen by its kind, words split ("CarSelect" is "Car Select").</summary>
  public enum ScreensEnum : byte {
    Loading,
    Start,
    Settings,
    About,
    ParentalGate,
    MoreGames,
    WorldSelect,
    CarSelect,
    CarCustomization,
    PonyCustomize,
    LevelSelect,
    Play,
    LevelFinished,
    BuyCoins,
    BuyBox,
    Lottery,
    DailyReward,
    MiniGames,
    MiniGameMemory,
    MiniGameBalloonPopping,
    MiniGameColoring,
    MiniGameColoringBook,
    WorldUnlock,
    NoAds,
    FinishedAllLevels,
    MiniGameMatchShapes,
    MiniGamePuzzle
  }
}

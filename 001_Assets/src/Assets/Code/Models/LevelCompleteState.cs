namespace Assets.Code.Models {
  /// <summary>How a level session ended: finished (won or lost the race) or quit before the finish.</summary>
  public enum LevelCompleteState { FinishedWon, FinishedLost, Quit }

  public static class LevelCompleteStateExts {
    public static bool isFinished(this LevelCompleteState state)
    => state == LevelCompleteState.FinishedLost || state == LevelCompleteState.FinishedWon;
    public static bool isWon(this LevelCompleteState state)
    => state == LevelCompleteState.FinishedWon;
  }
}

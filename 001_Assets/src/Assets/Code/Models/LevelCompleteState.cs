namespace Assets.Code.Models {
  public static class LevelCompleteStateExts {
    public static bool isFinished(this LevelCompleteState state)
    => state == LevelCompleteState.FinishedLost || state == LevelCompleteState.FinishedWon;
    public static bool isWon(this LevelCompleteState state)
    => state == LevelCompleteState.FinishedWon;
  }
}

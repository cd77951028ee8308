namespace Assets.Code.Screens.Events {
  /// <summary>Something the player did on a screen, pushed to the screens' event stream for the game to handle.</summary>
  public abstract class ScreenEvent { }
}

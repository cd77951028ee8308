namespace Assets.modules.screen_controller {
  public interface IScreen<ScreenType> : IScreen {
    ScreenType screenType { get; }
    /// <summary>Whether this screen stays in the history under <paramref name="newScreen"/>; if not, the new screen
    /// takes its place.</summary>
    bool recordInHistory(IScreen<ScreenType> newScreen);
  }
}

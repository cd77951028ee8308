namespace Assets.Code.Screens {
  /// <summary>A part of a screen that the advanced game sets up from its model whenever the screen is shown.</summary>
  public interface IAdvancedScreenElement {
    void initAdvanced(Models.AdvancedGameModel model);
  }
}

namespace Assets.Code.Screens.Events {
  public partial class ScreenEventMoreGamesClicked {
    public partial struct XPromoGameData {
      /// <summary>The same game's settings with the same icon download.</summary>
      public bool Equals(XPromoGameData other) =>
        object.Equals(settings, other.settings) && object.Equals(iconF, other.iconF);
    }
  }
}

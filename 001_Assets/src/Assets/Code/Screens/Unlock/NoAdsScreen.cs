using Assets.Code.Screens.enums;

namespace Assets.Code.Screens.Unlock {
  /// <summary>Offers removing the ads alone (its price), or the whole game, which removes them too.</summary>
  public class NoAdsScreen : ItemUnlockScreen {
    public new class Init : ItemUnlockScreen.Init {
      public Init(NoAdsScreen backing) : base(backing, ScreensEnum.NoAds) { }
    }
  }
}

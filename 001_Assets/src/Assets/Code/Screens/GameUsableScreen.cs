using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Screens {
  /// <summary>A screen of this game: the screen controller holds these.</summary>
  public interface GameUsableScreen : IUsableScreen<ScreensEnum> {
    /// <summary>Some when the screen shows the player's coins.</summary>
    Option<IScreenWithCoinsView> asScreenWithCoinsView { get; }
  }
}

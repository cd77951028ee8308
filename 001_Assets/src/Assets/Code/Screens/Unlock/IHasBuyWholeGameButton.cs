using com.beltelor.TLPLib.Components;

namespace Assets.Code.Screens.Unlock {
  /// <summary>A screen with a button that buys the whole game (every world and car).</summary>
  public interface IHasBuyWholeGameButton : GameUsableScreen {
    UIClickForwarder buyAllContent { get; }
    /// <summary>Whether the button is shown (it is not once everything is unlocked).</summary>
    bool buyAllContentActive { get; set; }
    /// <summary>Whether the button shows the store's price of the whole game.</summary>
    bool buyAllContentHasPrice { get; }
  }
}

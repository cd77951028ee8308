using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Screens {
  /// <summary>A screen that shows the player's coins while <see cref="coinsViewEnabled"/> is true.</summary>
  public interface IScreenWithCoinsView {
    IRxVal<bool> coinsViewEnabled { get; }
  }
}

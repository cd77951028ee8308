using com.beltelor.TLPLib.Components;
using JetBrains.Annotations;

namespace Assets.Code.Screens.LevelFinish {
  /// <summary>The car won in the prize box: play with it now, close, or first watch a video where one is required.</summary>
  public class CarButtonWon : CarSpritesDisplay {
    [NotNull] public UIClickForwarder play;
    [NotNull] public UIClickForwarder watchAd;
    [NotNull] public UIClickForwarder close;
  }
}

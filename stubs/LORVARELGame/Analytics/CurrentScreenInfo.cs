// Replacement of the framework's CurrentScreenInfo: the screen the player is on, as the game tells the framework
// (for its reports): the screen's name and what the game adds to it.
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public class CurrentScreenInfo {
    public readonly string screenName;
    public readonly Option<string> additionalData;

    public CurrentScreenInfo(string screenName, Option<string> additionalData) {
      this.screenName = screenName;
      this.additionalData = additionalData;
    }

    public override string ToString() => $"{nameof(CurrentScreenInfo)}({screenName}, {additionalData})";
  }
}

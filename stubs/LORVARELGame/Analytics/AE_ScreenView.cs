// Replacement of the framework's screen view analytics event: a screen was shown.
using System.Collections.Generic;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_ScreenView : IFlurryEvent {
    public readonly string screenName;

    public AE_ScreenView(string screenName) { this.screenName = screenName; }

    public string eventName => "screen_view";
    public IDictionary<string, string> flurryParams() => new Dictionary<string, string> { { "screen_name", screenName } };

    public override string ToString() => $"{nameof(AE_ScreenView)}({screenName})";
  }
}

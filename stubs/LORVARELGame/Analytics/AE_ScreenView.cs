// Replacement of the framework's screen view analytics event: a screen was shown.
namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_ScreenView {
    public readonly string screenName;

    public AE_ScreenView(string screenName) { this.screenName = screenName; }

    public override string ToString() => $"{nameof(AE_ScreenView)}({screenName})";
  }
}

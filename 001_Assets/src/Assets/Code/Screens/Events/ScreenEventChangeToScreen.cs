/*
 * Screen event that carries the GameUsableScreen to switch to, and prints that screen inside its
 * ToString.
 */
namespace Assets.Code.Screens.Events {
  public class ScreenEventChangeToScreen : ScreenEvent {
    public readonly GameUsableScreen screen;

    public ScreenEventChangeToScreen(GameUsableScreen screen) {
      this.screen = screen;
    }

    public override string ToString() {
      return $"{nameof(ScreenEventChangeToScreen)}({screen})";
    }
  }
}

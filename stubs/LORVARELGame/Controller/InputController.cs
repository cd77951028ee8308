// Replacement of the framework's InputController (com.beltelor.LORVARELGame.Components.Controller): the player's
// input actions, one each for the gamepad buttons the game reads.
using InControl;

namespace com.beltelor.LORVARELGame.Components.Controller {
  public static class InputController {
    public static readonly PlayerActions playerActions = new PlayerActions();

    public sealed class PlayerActions {
      public readonly PlayerAction b = new PlayerAction(nameof(b));
    }
  }
}

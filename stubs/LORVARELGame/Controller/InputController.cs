// Replacement of the framework's InputController (com.beltelor.LORVARELGame.Components.Controller): the player's
// input actions, one each for the gamepad buttons the game reads, and the gamepad's triggers as a stream.
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Reactive;
using InControl;

namespace com.beltelor.LORVARELGame.Components.Controller {
  public static class InputController {
    public static readonly PlayerActions playerActions = new PlayerActions();

    public sealed class PlayerActions {
      public readonly PlayerAction a = new PlayerAction(nameof(a));
      public readonly PlayerAction b = new PlayerAction(nameof(b));
      public readonly PlayerAction x = new PlayerAction(nameof(x));
      public readonly PlayerAction y = new PlayerAction(nameof(y));
      public readonly PlayerAction left = new PlayerAction(nameof(left));
      public readonly PlayerAction right = new PlayerAction(nameof(right));
      public readonly PlayerAction back = new PlayerAction(nameof(back));
      public readonly PlayerAction reset = new PlayerAction(nameof(reset));
      public readonly PlayerAction zeroKey = new PlayerAction(nameof(zeroKey));
      public readonly PlayerAction leftTrigger = new PlayerAction(nameof(leftTrigger));
      public readonly PlayerAction rightTrigger = new PlayerAction(nameof(rightTrigger));
    }

    /// <summary>The gamepad's triggers (the files name them both ways).</summary>
    public enum Trigger : byte { LeftTrigger, RightTrigger, LEFT = LeftTrigger, RIGHT = RightTrigger }

    public static readonly Trigger[] triggersList = { Trigger.LeftTrigger, Trigger.RightTrigger };

    /// <summary>In every frame, each of the triggers that is held down.</summary>
    public static IObservable<Trigger> track(IEnumerable<Trigger> triggers) =>
      triggers.Select(trigger =>
        Observable.everyFrame.filter(_ => action(trigger).IsPressed).map(_ => trigger)
      ).joinAll();

    static PlayerAction action(Trigger trigger) =>
      trigger == Trigger.LeftTrigger ? playerActions.leftTrigger : playerActions.rightTrigger;
  }
}

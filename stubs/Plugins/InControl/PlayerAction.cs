// Stand-in for InControl's PlayerAction: a named input action. There is no device: the stand-in's press() stands
// for a bound control going down, and WasPressed is true during the frame that follows; hold() and release() stand
// for a control held down from the next frame (IsPressed) until the frame after the release.
using UnityEngine;

namespace InControl {
  public class PlayerAction {
    public readonly string Name;
    int pressedFrame = -1, heldFrom = -1, releasedFrom = -1;

    /// <summary>
    /// InControl's constructor also takes the owning PlayerActionSet; this stub takes only the
    /// name.
    /// </summary>
    public PlayerAction(string name) {
      Name = name;
      UnityEngine.StandIn.EngineLoop.onReset += () => pressedFrame = heldFrom = releasedFrom = -1;
    }

    public bool WasPressed => pressedFrame == Time.frameCount;
    public bool IsPressed => heldFrom >= 0 && heldFrom <= Time.frameCount && (releasedFrom < heldFrom || Time.frameCount < releasedFrom);

    /// <summary>Stand-in only: a control bound to this action goes down in the next frame.</summary>
    public void press() => pressedFrame = Time.frameCount + 1;

    /// <summary>Stand-in only: a control bound to this action goes down in the next frame and stays down.</summary>
    public void hold() {
      press();
      heldFrom = pressedFrame;
    }

    /// <summary>Stand-in only: the held control goes up in the next frame.</summary>
    public void release() => releasedFrom = Time.frameCount + 1;

    /// <summary>Whether the action is held down (IsPressed).</summary>
    public static explicit operator bool(PlayerAction action) => action.IsPressed;

    public override string ToString() => $"{nameof(PlayerAction)}({Name})";
  }
}

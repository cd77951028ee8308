// Stand-in for InControl's PlayerAction: a named input action. There is no device: the stand-in's press() stands
// for a bound control going down, and WasPressed is true during the frame that follows.
using UnityEngine;

namespace InControl {
  public class PlayerAction {
    public readonly string Name;
    int pressedFrame = -1;

    public PlayerAction(string name) {
      Name = name;
      UnityEngine.StandIn.EngineLoop.onReset += () => pressedFrame = -1;
    }

    public bool WasPressed => pressedFrame == Time.frameCount;

    /// <summary>Stand-in only: a control bound to this action goes down in the next frame.</summary>
    public void press() => pressedFrame = Time.frameCount + 1;

    public override string ToString() => $"{nameof(PlayerAction)}({Name})";
  }
}

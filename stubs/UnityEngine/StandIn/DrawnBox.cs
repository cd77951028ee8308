// The stand-in's record of one box GUI.Box drew (not a Unity API).
namespace UnityEngine.StandIn {
  public readonly struct DrawnBox {
    public readonly Rect position;
    public readonly Color color;
    public readonly GUIStyle style;

    public DrawnBox(Rect position, Color color, GUIStyle style) {
      this.position = position;
      this.color = color;
      this.style = style;
    }

    public override string ToString() => $"box {position} {color}";
  }
}

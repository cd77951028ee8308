// Stand-in for UnityEngine.GUI, the immediate-mode UI scripts draw from OnGUI: nothing is drawn, each box is
// recorded in UnityEngine.StandIn.DrawnGUI with the colour it would have.
using UnityEngine.StandIn;

namespace UnityEngine {
  public static class GUI {
    /// <summary>The tint of what is drawn next.</summary>
    public static Color color { get; set; } = Color.white;

    public static void Box(Rect position, GUIContent content, GUIStyle style) =>
      DrawnGUI.boxes.Add(new DrawnBox(position, color, style));

    internal static void reset() => color = Color.white;
  }
}

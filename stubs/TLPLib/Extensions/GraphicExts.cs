// Replacement of the library's extensions on UI graphics.
using UnityEngine.UI;

namespace com.beltelor.TLPLib.Extensions {
  public static class GraphicExts {
    /// <summary>Sets the graphic's alpha, keeping its colour.</summary>
    public static void applyAlpha(this Graphic graphic, float alpha) {
      var color = graphic.color;
      color.a = alpha;
      graphic.color = color;
    }
  }
}

// Replacement of the library's colour helpers.
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class ColorExts {
    public static Color withAlpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);
  }
}

// Stand-in for spine-unity's colour extensions on skeletons and slots.
using UnityEngine;

namespace Spine.Unity {
  public static class SkeletonExtensions {
    public static Color GetColor(this Skeleton s) => new Color(s.R, s.G, s.B, s.A);
    public static void SetColor(this Skeleton s, Color color) {
      s.R = color.r; s.G = color.g; s.B = color.b; s.A = color.a;
    }

    public static void SetColor(this Slot s, Color color) {
      s.R = color.r; s.G = color.g; s.B = color.b; s.A = color.a;
    }
  }
}

/*
 * Sets a Spine slot's color from color1 and puts color2's RGB into its normal vector, dropping
 * color2's alpha.
 */
namespace Code.Extensions {

  public static class SpineExts {
    public static void Set2Colors(this Spine.Slot slot, UnityEngine.Color color1, UnityEngine.Color color2) {
      slot.R = color1.r;
      slot.G = color1.g;
      slot.B = color1.b;
      slot.A = color1.a;

      slot.normal = new UnityEngine.Vector3(color2.r, color2.g, color2.b);
    }
  }

}

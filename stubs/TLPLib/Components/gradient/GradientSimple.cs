// Replacement of the library's GradientSimple: a UI graphic coloured by a top-to-bottom gradient. It holds the
// gradient's colours; nothing is drawn.
using UnityEngine;

namespace com.beltelor.TLPLib.Components.gradient {
  public class GradientSimple : MonoBehaviour {
    public Color topColor = Color.white, bottomColor = Color.white;

    /// <summary>Both ends of the gradient take this alpha.</summary>
    public void setAlpha(float alpha) {
      topColor.a = alpha;
      bottomColor.a = alpha;
    }
  }
}

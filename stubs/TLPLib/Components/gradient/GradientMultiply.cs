// Replacement of the library's GradientMultiply: a UI graphic's colours multiplied by a top-to-bottom gradient. It
// holds the gradient's colours; nothing is drawn.
using UnityEngine;

namespace com.beltelor.TLPLib.Components.gradient {
  public class GradientMultiply : MonoBehaviour {
    public Color topColor = Color.white, bottomColor = Color.white;
  }
}

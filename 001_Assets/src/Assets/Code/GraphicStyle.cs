using System;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.gradient;
using com.beltelor.TLPLib.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  /// <summary>
  /// The look of a UI text or image: a top-to-bottom gradient from its colour to its gradient colour, and the colour
  /// of its outline.
  /// </summary>
  [Serializable]
  public class GraphicStyle {
    [SerializeField] Color _graphicColor = Color.white;
    [SerializeField] Color _gradientColor = Color.white;
    [SerializeField] Color _outlineColor = Color.black;

    public Color graphicColor => _graphicColor;
    public Color gradientColor => _gradientColor;
    public Color outlineColor => _outlineColor;

    /// <summary>
    /// Gives <paramref name="graphic"/> the style's gradient (as the play HUD styles its tricks) and, if it has an
    /// outline, the style's outline colour.
    /// </summary>
    public void applyStyle(Graphic graphic) {
      var gradient = graphic.gameObject.EnsureComponent<GradientMultiply>();
      gradient.topColor = graphicColor;
      gradient.bottomColor = gradientColor;
      var outline = graphic.GetComponent<SuperOutline>();
      if (outline) outline.effectColor = outlineColor;
    }
  }
}

using System;
using com.beltelor.TLPLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  /// <summary>The look of a UI text or image: its colour, the colour its gradient goes to and its outline colour.</summary>
  [Serializable]
  public class GraphicStyle {
    [SerializeField] Color _graphicColor = Color.white;
    [SerializeField] Color _gradientColor = Color.white;
    [SerializeField] Color _outlineColor = Color.black;

    public Color graphicColor => _graphicColor;
    public Color gradientColor => _gradientColor;
    public Color outlineColor => _outlineColor;

    /// <summary>Gives <paramref name="graphic"/> the style's colour, and its outline (if it has one) the outline colour.</summary>
    public void applyStyle(Graphic graphic) {
      graphic.color = graphicColor;
      var outline = graphic.GetComponent<SuperOutline>();
      if (outline) outline.effectColor = outlineColor;
    }
  }
}

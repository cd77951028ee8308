/*
 * Exposes a car button's inspector-assigned references (its scale-down-with-sound component, the
 * green text and button canvases, and the green text background) as read-only properties on top of
 * CarSpritesDisplay.
 */
using Assets.Code.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code {
  public class CarButton: CarSpritesDisplay {
    [NotNull, SerializeField] UIDownScaleWithSound _uiDownScale;
    public UIDownScaleWithSound uiDownScale => _uiDownScale;
    [NotNull, SerializeField] Canvas _greenTextCanvas;
    public Canvas greenTextCanvas => _greenTextCanvas;
    [NotNull, SerializeField] Canvas _buttonCanvas;
    public Canvas buttonCanvas => _buttonCanvas;
    [NotNull, SerializeField] RectTransform _greenTextBackground;
    public RectTransform greenTextBackground => _greenTextBackground;
  }
}

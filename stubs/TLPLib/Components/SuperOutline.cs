// Replacement of the library's SuperOutline: the outline effect of a UI graphic. It holds the outline's colour;
// nothing is drawn.
using UnityEngine;

namespace com.beltelor.TLPLib.Components {
  public class SuperOutline : MonoBehaviour {
    [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

    public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
  }
}

// Replacement of the library's SuperOutline: the outline effect of a UI graphic, drawn as copies of the graphic
// around it. It holds the outline's colour, distance and number of copies; nothing is drawn.
using UnityEngine;

namespace com.beltelor.TLPLib.Components {
  public class SuperOutline : MonoBehaviour {
    [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
    [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
    [SerializeField] int m_Count = 8;

    public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
    public Vector2 effectDistance { get => m_EffectDistance; set => m_EffectDistance = value; }
    /// <summary>How many copies make the outline.</summary>
    public int count { get => m_Count; set => m_Count = value; }
  }
}

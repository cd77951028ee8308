// Stand-in for UnityEngine.UI.Image: holds its sprite and fill; nothing is drawn.
namespace UnityEngine.UI {
  public class Image : MaskableGraphic {
    [SerializeField] Sprite m_Sprite;
    [SerializeField] float m_FillAmount = 1;
    [SerializeField] bool m_PreserveAspect;

    public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
    /// <summary>Whether its sprite is sliced (has borders).</summary>
    public bool hasBorder => m_Sprite != null && (m_Sprite.border.x != 0 || m_Sprite.border.y != 0 || m_Sprite.border.z != 0 || m_Sprite.border.w != 0);
  }
}

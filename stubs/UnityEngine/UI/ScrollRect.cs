// Stand-in for UnityEngine.UI.ScrollRect: a scroll view whose content moves inside its viewport. The normalized
// position says where the content stands in its scrollable range: 0 shows its left or bottom end, 1 its right or top
// end; setting it moves the content there.
namespace UnityEngine.UI {
  public class ScrollRect : MonoBehaviour {
    [SerializeField] RectTransform m_Content, m_Viewport;

    public RectTransform content { get => m_Content; set => m_Content = value; }
    public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }

    Rect viewRect => (m_Viewport ? m_Viewport : (RectTransform) transform).rect;
    Vector2 scrollable => new Vector2(
      Mathf.Max(0, m_Content.rect.width - viewRect.width), Mathf.Max(0, m_Content.rect.height - viewRect.height)
    );

    public Vector2 normalizedPosition {
      get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
      set {
        horizontalNormalizedPosition = value.x;
        verticalNormalizedPosition = value.y;
      }
    }

    public float horizontalNormalizedPosition {
      get => scrollable.x > 0 ? -m_Content.anchoredPosition.x / scrollable.x : 0;
      set => m_Content.anchoredPosition = new Vector2(-value * scrollable.x, m_Content.anchoredPosition.y);
    }

    public float verticalNormalizedPosition {
      get => scrollable.y > 0 ? 1 - m_Content.anchoredPosition.y / scrollable.y : 1;
      set => m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, (1 - value) * scrollable.y);
    }
  }
}

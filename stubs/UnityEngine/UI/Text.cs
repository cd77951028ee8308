// Stand-ins for the UI graphics the game colours and fills.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems {
  public class UIBehaviour : MonoBehaviour {
    protected virtual void OnTransformParentChanged() { }
    protected virtual void OnRectTransformDimensionsChange() { }
  }
}

namespace UnityEngine.UI {
  [RequireComponent(typeof(RectTransform))]
  public class Graphic : UIBehaviour {
    [SerializeField] Color m_Color = Color.white;
    public virtual Color color { get => m_Color; set => m_Color = value; }
    [SerializeField] bool m_RaycastTarget = true;
    /// <summary>Whether the event system finds this graphic under the pointer.</summary>
    public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
    public RectTransform rectTransform => transform as RectTransform;
    [SerializeField] Material m_Material;
    /// <summary>
    /// Unset, this gives null here; Unity's Graphic gives its default material instead.
    /// </summary>
    public virtual Material material { get => m_Material; set => m_Material = value; }
  }

  public class MaskableGraphic : Graphic { }

  public class Text : MaskableGraphic {
    [SerializeField] string m_Text = "";
    public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
    public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
  }
}

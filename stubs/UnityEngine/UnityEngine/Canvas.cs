// Stand-in for UnityEngine.Canvas: holds its sorting settings; nothing is drawn.
namespace UnityEngine {
  [RequireComponent(typeof(RectTransform))]
  public sealed class Canvas : Behaviour {
    [SerializeField] int m_SortingOrder;
    [SerializeField] bool m_OverrideSorting;
    [SerializeField] string m_SortingLayerName = "Default";

    public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
    public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
    public int sortingLayerID { get => SortingLayer.NameToID(m_SortingLayerName); set => m_SortingLayerName = SortingLayer.IDToName(value); }
  }
}

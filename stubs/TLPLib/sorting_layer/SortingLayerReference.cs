// Replacement of the library's SortingLayerReference: an asset naming a sorting layer and an order in it.
using UnityEngine;

namespace com.beltelor.TLPLib.Components.sorting_layer {
  public class SortingLayerReference : ScriptableObject {
    [SerializeField] string _sortingLayerName = "Default";
    [SerializeField] int _orderInLayer;

    public string sortingLayerName => _sortingLayerName;
    public int orderInLayer => _orderInLayer;
    /// <summary>The layer's id, as renderers take it.</summary>
    public int sortingLayer => SortingLayer.NameToID(_sortingLayerName);

    public void applyTo(Canvas canvas) {
      canvas.sortingLayerName = _sortingLayerName;
      canvas.sortingOrder = _orderInLayer;
    }
  }
}

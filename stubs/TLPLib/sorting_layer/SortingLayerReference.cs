// Replacement of the library's SortingLayerReference: an asset naming a sorting layer and an order in it.
using UnityEngine;

namespace com.beltelor.TLPLib.Components.sorting_layer {
  public class SortingLayerReference : ScriptableObject {
    [SerializeField] string _sortingLayerName = "Default";
    [SerializeField] int _orderInLayer;

    public string sortingLayerName => _sortingLayerName;
    public int orderInLayer => _orderInLayer;
  }
}

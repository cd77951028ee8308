// Replacement of the library's CanvasSortingLayer: puts its canvas on a sorting layer of its own, over the parent
// canvas's order.
using UnityEngine;

namespace com.beltelor.TLPLib.Components.sorting_layer {
  [RequireComponent(typeof(Canvas))]
  public class CanvasSortingLayer : MonoBehaviour {
    public void setSortingLayerOverride(SortingLayerReference reference) {
      var canvas = GetComponent<Canvas>();
      canvas.overrideSorting = true;
      canvas.sortingLayerName = reference.sortingLayerName;
      canvas.sortingOrder = reference.orderInLayer;
    }
  }
}

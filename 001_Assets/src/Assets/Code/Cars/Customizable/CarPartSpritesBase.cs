/*
 * Holds the serialized rendering data shared by car part sprite sets: a UI placement rect,
 * renderers for primary and secondary colors, Spine fragments and a UI shadow flag, all exposed
 * read-only. remapSortingOrders renumbers every child renderer into a contiguous block starting at
 * a given base. Callers can stack several parts by passing each returned value as the next base.
 */
#region

using System.Linq;
using JetBrains.Annotations;
using Smooth.Dispose;
using Smooth.Pools;
using UnityEngine;
using com.beltelor.TLPLib.Functional;

#endregion

namespace Assets.Code.Cars.Customizable {
public class CarPartSpritesBase : MonoBehaviour {
  /// <summary>
  /// x and y start at -1 with width and height 2, so the default spans -1 to 1 on both axes.
  /// </summary>
  [SerializeField] private Rect _uiPositioningRect = new Rect(-1, -1, 2, 2);
  [SerializeField, AdvancedInspector.TabAttribute(EditorTab.Runtime), NotNull] 
  private SpriteRenderer[] _primaryColorFragments = F.emptyArray<SpriteRenderer>();
  [SerializeField, AdvancedInspector.TabAttribute(EditorTab.Runtime), NotNull] 
  private SpriteRenderer[] _secondaryColorFragments = F.emptyArray<SpriteRenderer>();
  [SerializeField] private ColorableFragmentsSpine[] _spineFragments = F.emptyArray<ColorableFragmentsSpine>();
  [SerializeField] private bool _enableUiShadow = true;

  protected enum EditorTab {
    Runtime,
    Editor
  }

  /// <summary>
  /// Set sortingOrders so that that sortingOrder in 0 is at baseOrder (for UI views).
  /// </summary>
  /// <returns>baseOrder of the next element</returns>
  public int remapSortingOrders(Option<int> sortingLayerOpt, int baseOrder) {
    // With no child renderers this stays 0 and 0 is returned, not baseOrder.
    var result = 0;

    using (var disp = ListPool<Renderer>.Instance.BorrowDisposable()) {
      var renderers = disp.value;
      // Passing true includes inactive children; the pooled list goes back to the pool when disp
      // is disposed.
      GetComponentsInChildren(true, renderers);

      if (renderers.Any()) {
        var minOrder = renderers.Min(a => a.sortingOrder);
        var maxOrder = renderers.Max(a => a.sortingOrder);

        // Orders 3 to 7 with baseOrder 10 are mapped to 10 to 14, and 15 is returned.
        result = baseOrder + maxOrder - minOrder + 1;

        var zeroOrder = baseOrder;

        foreach (var renderer in renderers) {
          renderer.sortingOrder = zeroOrder + renderer.sortingOrder - minOrder;
          // Given a layer, every renderer moves to it; with none, the layers are kept.
          foreach (var layerId in sortingLayerOpt) {
            renderer.sortingLayerID = layerId;
          }
        }
      }
    }

    return result;
  }
  
  public Rect uiPositioningRect => _uiPositioningRect;
  public SpriteRenderer[] primaryColorFragments => _primaryColorFragments;
  public SpriteRenderer[] secondaryColorFragments => _secondaryColorFragments;
  public ColorableFragmentsSpine[] spineFragments => _spineFragments;
  public bool enableUiShadow => _enableUiShadow;
}
}

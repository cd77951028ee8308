using System.Collections.Immutable;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  /// <summary>
  /// Shows one of a campaign's pictures on the object's renderer when the object starts, while a promotion gives
  /// some: each object takes the next picture in turn. Without pictures the object keeps its own look.
  /// </summary>
  public abstract class GreedyGameBranding : MonoBehaviour {
    protected abstract ImmutableArray<Texture2D> pictures { get; }
    static int next;

    void Start() {
      var all = pictures;
      if (all.IsDefaultOrEmpty) return;
      var renderer = GetComponent<Renderer>();
      if (renderer) renderer.material.mainTexture = all[next++ % all.Length];
    }
  }
}

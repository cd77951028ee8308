using System.Collections.Immutable;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  /// <summary>A billboard in a level that shows the running promotion's billboard pictures.</summary>
  public class GreedyGameBillboard : GreedyGameBranding {
    /// <summary>The running promotion's billboard pictures (none without a promotion).</summary>
    public static ImmutableArray<Texture2D> textures = ImmutableArray<Texture2D>.Empty;
    protected override ImmutableArray<Texture2D> pictures => textures;
  }
}

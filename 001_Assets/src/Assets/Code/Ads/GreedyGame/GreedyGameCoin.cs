using System.Collections.Immutable;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  /// <summary>A coin in a level that shows the running promotion's coin pictures.</summary>
  public class GreedyGameCoin : GreedyGameBranding {
    /// <summary>The running promotion's coin pictures (none without a promotion).</summary>
    public static ImmutableArray<Texture2D> textures = ImmutableArray<Texture2D>.Empty;
    protected override ImmutableArray<Texture2D> pictures => textures;
  }
}

using System.Collections.Immutable;
using com.beltelor.TLPLib.Filesystem;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  /// <summary>
  /// A GreedyGame promotion: a campaign shown inside the game: a promoted car among the cars, branded billboards and
  /// coins in the levels, and a video behind the offerwall button. The game runs one only when its start is given one
  /// (<see cref="Init"/>).
  /// </summary>
  public partial class GreedyGamePromotion {
    /// <summary>The campaign's video: a file in the app's streaming assets, the addresses told before it is watched and
    /// once it was, where a click on it leads, and the texture of the offerwall button that opens it.</summary>
    public class VideoData {
      public readonly ImmutableArray<string> trackersBeforeWatch, trackersOnWatched;
      public readonly PathStr filePath;
      public readonly string onClickUrl;
      public readonly Texture2D offerwallButtonTexture;

      public VideoData(
        ImmutableArray<string> trackersBeforeWatch, ImmutableArray<string> trackersOnWatched, PathStr filePath,
        string onClickUrl, Texture2D offerwallButtonTexture
      ) {
        this.trackersBeforeWatch = trackersBeforeWatch;
        this.trackersOnWatched = trackersOnWatched;
        this.filePath = filePath;
        this.onClickUrl = onClickUrl;
        this.offerwallButtonTexture = offerwallButtonTexture;
      }
    }

    public partial class Init {
      /// <summary>The campaign's video, when it has one.</summary>
      public readonly Option<VideoData> videoDataOpt;
      /// <summary>The campaign's pictures for the levels' billboards and coins.</summary>
      public readonly ImmutableArray<Texture2D> billboardTextures = ImmutableArray<Texture2D>.Empty,
        coinTextures = ImmutableArray<Texture2D>.Empty;

      public Init(
        Option<VideoData> videoDataOpt, ImmutableArray<Texture2D> billboardTextures, ImmutableArray<Texture2D> coinTextures
      ) {
        this.videoDataOpt = videoDataOpt;
        this.billboardTextures = billboardTextures;
        this.coinTextures = coinTextures;
      }
    }
  }
}
